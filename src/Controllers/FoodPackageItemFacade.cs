/*
 * Reads one ITEM_n field of a food package record as a fixed-width code. Shorter values are
 * zero-padded to 10 characters. The first 5 characters are the item code, split into a 2-character
 * category and a 3-character subcategory. The rest is a quantity in hundredths. For example,
 * "1234500150" gives item 12345, category 12, subcategory 345 and quantity "001.50". Writes go
 * through the record controller, so they are tracked as modifications.
 */
using System;

namespace RentaRa.WICReader.Controllers
{
    internal class FoodPackageItemFacade
    {
        private FoodPackageRecordController record;
        private int index;

        public FoodPackageItemFacade(FoodPackageRecordController record, int index)
        {
            this.record = record;
            this.index = index;
        }

        public string ItemCode
        {
            get
            {
                string value = ItemValue;
                if (value.Length == 0)
                    return string.Empty;
                // A short value is padded on the left, so "150" becomes "0000000150" and its item
                // code is "00000".
                if (value.Length < 10)
                    value = value.PadLeft(10, '0');
                return value.Substring(0, 5);
            }
        }

        public string CategoryCode
        {
            get
            {
                string code = ItemCode;
                // The length test is false only for an empty item, which returns "" from ItemCode.
                if (code.Length == 5)
                    return code.Substring(0, 2);
                else
                    return string.Empty;
            }
        }

        public string SubcategoryCode
        {
            get
            {
                string code = ItemCode;
                if (code.Length == 5)
                    return code.Substring(2, 3);
                else
                    return string.Empty;
            }
        }


        /// <summary>
        /// Changing the number makes this facade point at a different ITEM_n field.
        /// </summary>
        public int ItemNumber
        {
            get { return index; }
            set { index = value; }
        }

        public String Qty
        {
            get
            {
                string value = ItemValue;
                if (value.Length == 0) return string.Empty;

                if (value.Length < 10)
                    value = value.PadLeft(10, '0');
                // Everything after the first 5 characters is the quantity in hundredths: "00150"
                // gives 150, then 1.5.
                double qty = Convert.ToInt32(value.Substring(5));
                qty = qty / 100;
                // With "F" formatting, 1.5 gives "1.50". The whole part is padded to "001" and the
                // fraction to at least two digits, giving "001.50".
                string qtyD = qty.ToString("F", WICFiles.WICFile.Culture);
                string wholePart = qtyD.Substring(0, qtyD.IndexOf('.')).Trim();
                wholePart = wholePart.PadLeft(3, '0');
                string decimalPart = qtyD.Substring(qtyD.IndexOf('.') + 1).Trim();
                decimalPart = decimalPart.PadRight(2, '0');
                return wholePart + "." + decimalPart;
            }
        }

        public float QtyNumber
        {
            // Parses the padded text back, so "001.50" gives 1.5. An empty item gives "", which
            // float.Parse rejects.
            get { return float.Parse(Qty, WICFiles.WICFile.Culture); }
        }

        public void SetItem(string value)
        {
            record.SetFieldValue(ItemFieldName, value);
        }
		
		public string ItemValue
		{
			get { return record.GetFieldValue(ItemFieldName); }
		}

        public bool IsEmpty
        {
            get { return ItemValue.Equals(string.Empty); }
        }

        public void SetAsEmpty()
        {
            record.SetFieldValue(ItemFieldName, string.Empty);
        }

        private string ItemFieldName
        {
            get { return "ITEM_" + Convert.ToString(index); }
        }

        public bool HasChanges
        {
            get { return record.FieldModified(ItemFieldName); }
        }

        /// <summary>
        /// Writes straight into the target's Record, which bypasses SetFieldValue, so no change
        /// event fires. The target is marked modified only when this item had a pending change, and
        /// it keeps its own earlier value. This item's modified flag is then dropped.
        /// </summary>
        public void CopyOn(FoodPackageItemFacade item)
        {
            string oldValue = item.record.GetFieldValue(item.ItemFieldName);
            item.record.wicRecord.setFieldValue(item.ItemFieldName, ItemValue);
            if (HasChanges)
                item.record.AddFieldModified(item.ItemFieldName, oldValue);
            record.RemoveAsModified(ItemFieldName);
        }

        public void Remove()
        {
            // Removal is handled entirely by the owning record controller.
            record.RemoveItem(this);
        }
    }
}
