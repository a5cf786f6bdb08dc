/*
 * Handles the food package items of one record as 40 numbered slots, each wrapped by a
 * FoodPackageItemFacade that reads and writes the record's fields. AllFoodPackageItems builds the
 * slot list lazily. The queries, lookups and quantity methods walk that list in slot order and
 * skip any slot whose facade reports IsEmpty. Insertion, removal and compaction never add or
 * remove facades. They move contents between slots with CopyOn and clear slots with SetAsEmpty, so
 * once built the list holds exactly 40 entries. Quantities are parsed from and written back to
 * item strings using WICFile.Culture.
 */
using System;
using System.Collections;

namespace RentaRa.WICReader.Controllers
{
    class FoodPackageRecordController : RecordController
    {
        #region RecordController members

        public FoodPackageRecordController(RecordsController controller, Record record) : base(controller, record) 
        {
            this.items = new ArrayList();
        }
        #endregion

        /// <summary>
        /// Facades are numbered 1 to capacity, while list indexes run from 0 to capacity-1.
        /// </summary>
        const int capacity = 40;        
        private ArrayList items;

        public ArrayList FoodPackageItems
        {
            get
            {
                // A new list is built on every call, so adding or removing entries in it does not
                // touch the slots; it holds the used slots in slot order.
                ArrayList list = new ArrayList();
                foreach (FoodPackageItemFacade item in this.AllFoodPackageItems)
                    if (!item.IsEmpty)
                        list.Add(item);
                return list;
            }
        }

        public ArrayList AllFoodPackageItems
        {
            get
            {
                // The facades are created only on first use, and later calls return the same list.
                if (this.items.Count > 0)
                    return this.items;
                for (int i = 1; i <= capacity; i++)
                {
                    // Numbering starts at 1, so facade i sits at index i-1.
                    this.items.Add(new FoodPackageItemFacade(this, i));
                }
                return this.items;
            }
        }

        public bool IsFull
        {
            get
            {
                // Also creates the slots on first use, through AllFoodPackageItems.
                foreach (FoodPackageItemFacade item in this.AllFoodPackageItems)
                    if (item.IsEmpty)
                        return false;
                return true;
            }
        }

        public FoodPackageItemFacade GetEmptyItem()
        {
            foreach (FoodPackageItemFacade item in this.AllFoodPackageItems)
                if (item.IsEmpty)
                    return item;
            // Null when all 40 slots are in use.
            return null;
        }

        public FoodPackageItemFacade GetItem(int index)
        {
            // index is 1-based. This reads the list field directly, so AllFoodPackageItems must
            // have run first or the list is still empty.
            return (FoodPackageItemFacade) this.items[index-1];
        }

        public FoodPackageItemFacade FindItem(string categoryCode, string subcategoryCode)
        {
            // Compares the facade's own CategoryCode and SubcategoryCode, unlike GetQuantity and
            // DecreaseQuantity, which cut those codes out of ItemCode.
            foreach (FoodPackageItemFacade item in this.AllFoodPackageItems)
                if (!item.IsEmpty && item.CategoryCode.Equals(categoryCode)
                    && item.SubcategoryCode.Equals(subcategoryCode))
                    return item;
            return null;
        }

        public decimal GetQuantity(String categoryCode, String subcategoryCode) {
                decimal rs = 0;        
                // Sums Qty over every used slot whose ItemCode starts with the two-character
                // category followed by the three-character subcategory; e.g. an ItemCode beginning
                // "02123" matches category "02" and subcategory "123". Returns 0 when nothing
                // matches.
                foreach (FoodPackageItemFacade item in 
                    AllFoodPackageItems)
                    if (!item.IsEmpty && item.ItemCode.Substring(0,2).Equals(categoryCode)  
                        && item.ItemCode.Substring(2,3).Equals(subcategoryCode))
                        rs += decimal.Parse(item.Qty, WICFiles.WICFile.Culture);                      
                return rs;
        }

        public string GetISS_SITEID()
        {
            // Goes through the GetFieldValue override below, so a six-character value comes back
            // without its first character.
            return this.GetFieldValue("ISS_SITEID");
        }

        public string GetISS_DATE()
        {
            return this.GetFieldValue("ISS_DATE");
        }

        public string GetISS_TIME()
        {
            return this.GetFieldValue("ISS_TIME");
        }

        public void DecreaseQuantity(decimal quantity, string categoryCode, string subcategoryCode)
        {
            // Takes the amount from matching slots in slot order, draining earlier slots first;
            // e.g. slots holding 3 and 5 with 4 requested end at 0 and 4. If the matches hold less
            // than requested, all of them end at 0 and the rest is not applied anywhere.
            foreach (FoodPackageItemFacade item in this.AllFoodPackageItems)
            {
                if (!item.IsEmpty && item.ItemCode.Substring(0,2).Equals(categoryCode)  
                    && item.ItemCode.Substring(2,3).Equals(subcategoryCode))
                {
                    decimal iqty = decimal.Parse(item.Qty, WICFiles.WICFile.Culture);
                    if (iqty >= quantity)
                    {
                        // The new value is ItemCode followed by the remaining quantity written
                        // with two decimals and the '.' removed; e.g. 12.50 less 2.25 formats as
                        // "010.25" and is stored as "01025".
                        item.SetItem(string.Format("{0}{1}",item.ItemCode, (iqty - quantity).ToString("000.00", WICFiles.WICFile.Culture).Replace(".","")));
                        return;
                    }
                    else 
                    {
                        // con la cantidad encontrada no es suficiente
                        // debe buscar en otro item
                        item.SetItem(string.Format("{0}{1}",item.ItemCode, "00000"));
                        quantity -= iqty;
                    }
                }
            }
        }

        public void AddItem(string itemValue)
        {
            // When no slot is free, the value is dropped without notice.
            FoodPackageItemFacade item = GetEmptyItem();
            if (item != null)
                item.SetItem(itemValue);
        }

        public void InsertItem(string itemValue, int position) {
            // position is 1-based. Working backwards from the end, each slot from index position-1
            // up to index 38 is copied one place right, so the last slot's item is overwritten;
            // e.g. position 3 shifts indexes 2..38 to 3..39 and then writes index 2. Like GetItem,
            // this needs the slot list to be built already.
            for (int i = (capacity-1); i > (position-1); i--)
                ((FoodPackageItemFacade)this.items[i-1]).CopyOn(
                        (FoodPackageItemFacade)this.items[i]);        
            ((FoodPackageItemFacade)this.items[position-1]).SetItem(itemValue);
        }

        public void RemoveItem(FoodPackageItemFacade foodPackageItem) {
                // ItemNumber is 1-based, so position is the slot's list index.
                int position = foodPackageItem.ItemNumber-1;        
                foodPackageItem.SetAsEmpty();
                // Pulls the following items one place left until an empty slot is reached, which
                // assumes the used items after the removed one are contiguous.
                for (int i = position; i <(capacity-1); i++)
                {
                        if (((FoodPackageItemFacade)this.items[i+1]).IsEmpty)
                                break;
                        ((FoodPackageItemFacade)this.items[i+1]).CopyOn((FoodPackageItemFacade)this.items[i]);
                        ((FoodPackageItemFacade)this.items[i+1]).SetAsEmpty();
                }
        }

        public void DuplicateOn(FoodPackageRecordController toRecord) {
                // Copies every field value except DRF, so the target keeps its own DRF flag.
                foreach (string fieldName in wicRecord.OrderedFields())
                        if (!fieldName.Equals("DRF"))
                                toRecord.SetFieldValue(fieldName, this.GetFieldValue(fieldName));
        }

        public bool DRFlagModified() {
                // True while the modified-fields table holds a DRF entry.
                return this.fieldsModified.ContainsKey("DRF");
        }

        public void CompactItems(int initialIndex)
        {
            // initialIndex is a 0-based list index, and reaching capacity ends the recursion.
            if (initialIndex == capacity)
                return;
            bool repeat = false;
            if (!((FoodPackageItemFacade)this.items[initialIndex]).IsEmpty)
            {
                // A used slot is already in place, so compaction moves on to the next index.
                this.CompactItems(initialIndex+1);
                return;
            }
            // The slot is empty, so every later slot shifts one place left and the last slot is
            // left empty.
            for (int i = initialIndex; i < (capacity-1); i++)
            {
                ((FoodPackageItemFacade)this.items[i+1]).CopyOn((FoodPackageItemFacade)this.items[i]);
                if (!((FoodPackageItemFacade)this.items[i+1]).IsEmpty)
                {
                        ((FoodPackageItemFacade)this.items[i+1]).SetAsEmpty();
                        // repeat records that a used item moved, so the same index is checked
                        // again; e.g. [A, -, -, B] from 0 becomes [A, -, B, -], then [A, B, -, -],
                        // and stops once only empty slots follow.
                        repeat = true;
                }
            }

            if (repeat)
                this.CompactItems(initialIndex);
        }

		#region IRecordController members

		public override string GetFieldValue(string fieldName)
		{
			// Values of any other length, including an empty one, pass through unchanged.
			string fieldValue = base.GetFieldValue(fieldName);
			// devuelve el Site Id de los 5 caracteres
			// del SiteId + Site Type
			if (fieldName.Equals("ISS_SITEID") && fieldValue.Length == 6)
				return fieldValue.Substring(1);			
			return fieldValue;
		}

		#endregion
    }
}
