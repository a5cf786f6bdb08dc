/*
 * Presents immunization slots 1–20 from its own record, plus slots 21–40 from an optional child
 * controller. Reads, writes and modification tracking for a field go to whichever controller's
 * record contains that field name. Each slot is listed as an ImmunizationRecordFacade bound to the
 * controller that owns the slot. The slot lists drive the IsFull and GetEmptyImmunization checks.
 */
using System;
using System.Linq;
using System.Collections;

namespace RentaRa.WICReader.Controllers
{
    internal class ClientImmunizationRecordController : RecordController
    {
        /// <summary>
        /// Assigned from outside. While it is null, only slots 1–20 exist and every field lookup
        /// uses the own record.
        /// </summary>
        public ClientImmunizationRecordController childRecordController;
        
        public ClientImmunizationRecordController(RecordsController controller, Record record) 
            : base(controller, record) {}

        public override string GetFieldValue(string fieldName)
        {
            // A field that is in neither record, with no child set, is still asked of the own
            // record.
            if (childRecordController == null || wicRecord.OrderedFields().Contains(fieldName))
                return wicRecord.getFieldValue(fieldName);
            return childRecordController.GetFieldValue(fieldName);
        }

        /// <summary>
        /// The base SetFieldValue calls this, so writes to IMMUN_CODE25 and similar land in the
        /// child's record.
        /// </summary>
        protected override Record GetWICRecord(string fieldName)
        {
            if (childRecordController == null || wicRecord.OrderedFields().Contains(fieldName))
                return wicRecord;
            else
                return childRecordController.wicRecord;
        }

        public override void AddFieldModified(string fieldName, string oldValue)
        {
            // A modification goes to the controller owning the field. With no child, a field
            // outside the own record is not recorded at all.
            if (wicRecord.OrderedFields().Contains(fieldName))
                base.AddFieldModified(fieldName, oldValue);
            else
            {
                if (childRecordController != null)
                    childRecordController.AddFieldModified(fieldName, oldValue);
            }
        }

        /// <summary>
        /// Only slots whose IMMUN_CODEn is non-empty. With a child, slot 25 is checked and wrapped
        /// on the child, not on this controller.
        /// </summary>
        public ArrayList ImmunizationRecords
        {
            get
            {
                ArrayList records = new ArrayList();
                for (int i = 1; i < 21; i++)
                {
                    if (GetFieldValue("IMMUN_CODE" + Convert.ToString(i)).Length > 0)
                        records.Add(new ImmunizationRecordFacade(this, i));
                }
                if (childRecordController != null)
                {
                    for (int i = 21; i < 41; i++)
                    {
                        if (childRecordController.GetFieldValue("IMMUN_CODE" + Convert.ToString(i)).Length > 0)
                            records.Add(new ImmunizationRecordFacade(childRecordController, i));
                    }
                }
                return records;
            }
        }

        /// <summary>
        /// Every slot regardless of content: 20 slots without a child and 40 with one.
        /// </summary>
        public ArrayList AllImmunizationRecords
        {
            get
            {
                ArrayList records = new ArrayList();
                for (int i = 1; i < 21; i++)
                    records.Add(new ImmunizationRecordFacade(this, i));
                if (childRecordController != null)
                {
                    for (int i = 21; i < 41; i++)
                        records.Add(new ImmunizationRecordFacade(childRecordController, i));
                }
                return records;
            }
        }

        public bool IsFull
        {
            get
            {
                // Stops at the first empty slot. With no empty slot found it reports full, so 20
                // filled slots count as full when there is no child.
                foreach (ImmunizationRecordFacade r in AllImmunizationRecords)
                {
                    if (r.IsEmpty)
                        return false;
                }
                return true;
            }
        }
        
        public ImmunizationRecordFacade GetEmptyImmunization()
        {
            // Returns the lowest-numbered empty slot, or null when every slot is used.
            foreach (ImmunizationRecordFacade r in AllImmunizationRecords)
            {
                if (r.IsEmpty)
                    return r;
            }
            return null;
        }

        public override bool HasChanges
        {
            get
            {
                // Changes held by the child also count, so a change to slot 30 alone makes this
                // true.
                if (fieldsModified.Count > 0)
                    return true;
                return (childRecordController != null && childRecordController.HasChanges);
            }
        }
    }
}
