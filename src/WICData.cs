/*
 * Holds a fixed in-memory catalogue of card files and the byte layout of their fields, and answers
 * lookups against it by file name, by numeric file id or by file and field name. Every public
 * member first checks the shared isInitialized flag and, on the first call, runs Initialize, which
 * builds each File with its Field entries and registers it in two Hashtables. One table is keyed
 * by file name and the other by the id written as four upper-case hex digits. Lookups return the
 * stored objects themselves or null when a key is absent, and the sorted view copies the entries
 * into a new list on each read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RentaRa.WICReader
{
    /// <summary>
    /// Static catalogue with no constructor. Its two tables stay null until one of the public
    /// members triggers Initialize, so nothing may read them directly before that.
    /// </summary>
    internal static class WICData
    {
        /// <summary>
        /// Lazy-load guard shared by all public members. It is set to true before Initialize runs,
        /// so if Initialize throws partway, later calls skip it and see whatever entries had been
        /// added by then.
        /// </summary>
        static bool isInitialized = false;

        /// <summary>
        /// File name string mapped to File, for example "EFCARD" to the entry with id 0x0101.
        /// Hashtable keys are compared exactly, so a lookup with different letter case misses.
        /// </summary>
        static Hashtable filesByName;
        /// <summary>
        /// File id mapped to File, keyed by the id formatted with "X4" rather than by the UInt16
        /// itself. For example 0x130A is stored under "130A", and 0x0100 keeps its leading zero as
        /// "0100".
        /// </summary>
        static Hashtable filesById;

        /// <summary>
        /// Returns the Fields table of the named file, or null when no file has that name. The
        /// result is whatever object the File exposes, so a caller that changes it changes the
        /// catalogue entry.
        /// </summary>
        public static Hashtable GetFields(string fileName)
        {
            // Same first-use check as in the other public members. The flag is raised before
            // Initialize is called, so Initialize runs at most once even if it throws.
            if (!isInitialized)
            {
                isInitialized = true;
                Initialize();
            }
            // Hashtable.ContainsKey throws ArgumentNullException for a null key, so a null
            // fileName fails here and does not return null.
            if (filesByName.ContainsKey(fileName))
                return ((File)filesByName[fileName]).Fields;
            return null;
        }

        /// <summary>
        /// Looks a file up by its exact name and returns the stored File instance, or null when the
        /// name is not in the table.
        /// </summary>
        public static File GetFile(string fileName)
        {
            if (!isInitialized)
            {
                isInitialized = true;
                Initialize();
            }
            if (filesByName.ContainsKey(fileName))
                return (File)filesByName[fileName];
            return null;
        }

        /// <summary>
        /// Looks a file up by numeric id. The id is turned into the same four-digit upper-case hex
        /// string that Initialize used as the key, for example 4867 (0x1303) becomes "1303", which
        /// finds EFHHDEMOG.
        /// </summary>
        public static File GetFile(UInt16 fileId)
        {
            if (!isInitialized)
            {
                isInitialized = true;
                Initialize();
            }
            // The key is formatted twice, once for the check and once for the fetch. Both must use
            // "X4" exactly as Initialize does, because "x4" would give lower-case digits such as
            // "130a" and miss the key.
            if (filesById.ContainsKey(fileId.ToString("X4")))
                return (File)filesById[fileId.ToString("X4")];
            return null;
        }

        /// <summary>
        /// Two-step lookup that resolves the file by name and then asks that File for the field. A
        /// null result here only means the file name is unknown; what comes back for an unknown
        /// field name depends on File.GetField.
        /// </summary>
        public static Field GetField(string fileName, string fieldName)
        {
            if (!isInitialized)
            {
                isInitialized = true;
                Initialize();
            }
            if (filesByName.ContainsKey(fileName))
            {
                File file = (File)filesByName[fileName];
                // Field names are only unique within one file. For example "PART_ID" exists in
                // EFCLIENTDEMOG, EFCLIENTCERT and EFCLIENTIMMUN, so the file name is what selects
                // which definition is returned.
                return file.GetField(fieldName);
            }
            return null;
        }

        /// <summary>
        /// Gives every registered file in name order. The value is a List&lt;File&gt; typed as
        /// ICollection, so callers can enumerate and count it but are not given the list API.
        /// </summary>
        public static ICollection FilesSortedByName
        {
            get
            {
                if (!isInitialized)
                {
                    isInitialized = true;
                    Initialize();
                }
                // A fresh list is built on each read, so sorting never reorders the shared table,
                // and changes a caller makes to the list do not affect the catalogue. The File
                // objects inside are the same shared instances.
                List<File> l = new List<File>();
                foreach(File file in filesByName.Values)
                    l.Add(file);
                // string.Compare with no options does a culture-sensitive comparison, so the order
                // can differ from ordinal order. With the fifteen names registered below,
                // "DFSYSTEM" sorts before "DFWIC" and "MF" comes last. File names are unique table
                // keys, so no two entries compare equal.
                l.Sort(delegate(File a, File b) { return string.Compare(a.FileName, b.FileName); });
                return l;
            }
        }

        /// <summary>
        /// Creates both tables and registers fifteen files in a fixed order. Each file is built,
        /// given its fields, and then added under its name and its hex id. Field offsets are
        /// hand-computed running sums, so changing one field's length means shifting every later
        /// offset in the same record.
        /// </summary>
        private static void Initialize()
        {
            // Both tables are new empty instances. Any earlier contents are dropped, although the
            // isInitialized guard means this normally happens once.
            filesByName = new Hashtable();
            filesById = new Hashtable();
            File file;
            Field field;

            // Transparent file with no record arguments, so its fields pass no record number. Its
            // path {0x3F00, 0x1300} names the ids given to MF and DFWIC further down. The size
            // value 0x015c is 348, which equals the end of the last field: Reserved at 338 plus 10
            // bytes.
            file = new File("EFHHDEMOG", new UInt16[] { 0x3F00, 0x1300 }, 0x1303, false, 0x015c, FileType.Transparent, new AccessCode("WICSC1"), new AccessCode("WICSC2"), new AccessCode("WICSC2"));
            // Fields are given as name, label, data type, byte length and offset. Offsets run back
            // to back: HOUSEHOLD_ID takes 6 bytes at 0, so GUARDFIRST starts at 6 and its 15 bytes
            // end at 21, where GUARDLAST begins. This field and a few others below add a trailing
            // false that the remaining fields do not pass.
            field = new Field("HOUSEHOLD_ID", "Household Id", DataType.BCD, 6, 0, false);
            file.AddField(field);
            field = new Field("GUARDFIRST", "First Name", DataType.Character, 15, 6);
            file.AddField(field);
            field = new Field("GUARDLAST", "Last Name", DataType.Character, 20, 21);
            file.AddField(field);
            field = new Field("GUARDMI", "Middle Name", DataType.Character, 1, 41);
            file.AddField(field);
            field = new Field("ADD1", "Address 1", DataType.Character, 30, 42);
            file.AddField(field);
            field = new Field("ADD2", "Address 2", DataType.Character, 30, 72);
            file.AddField(field);
            field = new Field("CITY", "City", DataType.Character, 20, 102);
            file.AddField(field);
            field = new Field("STATE", "State", DataType.Character, 2, 122);
            file.AddField(field);
            // STATE occupies 122–123, so ZIP4 starts at 124. Its 5 BCD bytes end at 129, where
            // MAILING_ADD1 begins.
            field = new Field("ZIP4", "Zip Code", DataType.BCD, 5, 124);
            file.AddField(field);
            field = new Field("MAILING_ADD1", "Mailing Address", DataType.Character, 30, 129);
            file.AddField(field);
            field = new Field("MAILING_CITY", "Mailing City", DataType.Character, 20, 159);
            file.AddField(field);
            field = new Field("MAILING_ZIP", "Mailing Zip Code", DataType.BCD, 5, 179);
            file.AddField(field);
            // Every Date field in this table is declared with a length of 2 bytes. DT_INC_DET
            // therefore covers 184–185, and LA_NAME starts at 186.
            field = new Field("DT_INC_DET", "Income Date", DataType.Date, 2, 184);
            file.AddField(field);
            field = new Field("LA_NAME", "Local Agency Name", DataType.Character, 30, 186);
            file.AddField(field);
            field = new Field("LA_ADD1", "Local Agency Address 1", DataType.Character, 30, 216);
            file.AddField(field);
            field = new Field("LA_ADD2", "Local Agency Address 2", DataType.Character, 30, 246);
            file.AddField(field);
            field = new Field("LA_CITY", "Local Agency City", DataType.Character, 20, 276);
            file.AddField(field);
            field = new Field("LA_ST", "Local Agency State", DataType.Character, 2, 296);
            file.AddField(field);
            field = new Field("LA_ZIP", "Local Agency Zip Code", DataType.BCD, 5, 298);
            file.AddField(field);
            field = new Field("LA_PHONE", "Local Agency Phone", DataType.BCD, 5, 303);
            file.AddField(field);
            field = new Field("LA_OFF1", "Local Agency Name 2", DataType.Character, 30, 308);
            file.AddField(field);
            // The closing Reserved block covers 338–347. It brings the layout to 348 bytes,
            // matching the size value passed to the File constructor above.
            field = new Field("Reserved", "Reserved", DataType.Character, 10, 338);
            file.AddField(field);
            // Each file is registered in both tables. Hashtable.Add throws ArgumentException on a
            // key already present, so a repeated name or id anywhere in this method stops
            // initialization at that point.
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Linear-variable file with two extra constructor values, 3 and 100. Its size value
            // 0x0064 is also 100. Unlike the transparent file above, its fields carry a record
            // number as a sixth argument.
            file = new File("EFWICADMIN", new UInt16[] { 0x3F00, 0x1300 }, 0x1302, false, 0x0064, FileType.LinearVariable, new AccessCode("OPEN"), new AccessCode("WICSC0"), new AccessCode("WICSC0"), 3, 100);
            // Each of the three fields sits at offset 0 of its own record: MIN_VER in record 1,
            // MAJ_VER in record 2 and REF_DATE in record 3. A field is therefore located by record
            // number and offset together.
            field = new Field("MIN_VER", "Minor Version", DataType.Int16, 2, 0, 1);
            file.AddField(field);
            field = new Field("MAJ_VER", "Major Version", DataType.Int16, 2, 0, 2);
            file.AddField(field);
            field = new Field("REF_DATE", "Reference Date", DataType.Character, 8, 0, 3);
            file.AddField(field);
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Linear-fixed file with extra values 6 and 55. Its size value 0x0150 is 336, which
            // equals 6 × (55 + 1); the same product also fits EFCLIENTCERT, EFCLIENTIMMUN and
            // EFWICFP below.
            file = new File("EFCLIENTDEMOG", new UInt16[] { 0x3F00, 0x1300 }, 0x1304, false, 0x0150, FileType.LinearFixed, new AccessCode("WICSC1"), new AccessCode("WICSC2"), new AccessCode("WICSC2"), 6, 55);
            // The sixth argument 1 places every field of this file in record 1, with offsets
            // measured from that record's start. PART_ID uses the seven-argument form ending in
            // false, as HOUSEHOLD_ID did.
            field = new Field("PART_ID", "ID Number", DataType.BCD, 8, 0, 1, false);
            file.AddField(field);
            field = new Field("PARTFIRST", "First Name", DataType.Character, 15, 8, 1);
            file.AddField(field);
            field = new Field("PARTLAST", "Last Name", DataType.Character, 20, 23, 1);
            file.AddField(field);
            field = new Field("PARTMID", "Middle Name", DataType.Character, 1, 43, 1);
            file.AddField(field);
            field = new Field("PARTDOB", "Date of Birth", DataType.Date, 2, 44, 1);
            file.AddField(field);
            field = new Field("CLIENTGENDER", "Sex", DataType.Character, 1, 46, 1);
            file.AddField(field);
            // Reserved covers 47–54, so the last byte of record 1 is 54 and its length is 55. That
            // matches the second extra constructor value for this file.
            field = new Field("EFCLIENTDEMOG_RESERVED", "Reserved", DataType.Character, 8, 47, 1);
            file.AddField(field);
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Linear-fixed file with values 6 and 47. Its size value 0x0120 is 288, which equals 6
            // × (47 + 1). All its fields are in record 1, starting with the same 8-byte PART_ID
            // layout as EFCLIENTDEMOG.
            file = new File("EFCLIENTCERT", new UInt16[] { 0x3F00, 0x1300 }, 0x1305, false, 0x0120, FileType.LinearFixed, new AccessCode("WICSC3"), new AccessCode("WICSC7"), new AccessCode("WICSC7"), 6, 47);
            field = new Field("PART_ID", "ID Number", DataType.BCD, 8, 0, 1, false);
            file.AddField(field);
            field = new Field("RISK_1", "Nutrition Risk 1", DataType.Character, 3, 8, 1);
            file.AddField(field);
            field = new Field("RISK_2", "Nutrition Risk 2", DataType.Character, 3, 11, 1);
            file.AddField(field);
            field = new Field("RISK_3", "Nutrition Risk 3", DataType.Character, 3, 14, 1);
            file.AddField(field);
            field = new Field("FOOD_PKG", "Food Package", DataType.Character, 4, 17, 1);
            file.AddField(field);
            field = new Field("RX_EXP", "Rx Exp. Date", DataType.Date, 2, 21, 1);
            file.AddField(field);
            field = new Field("CERT_DT", "Certification Date", DataType.Date, 2, 23, 1);
            file.AddField(field);
            field = new Field("CERT_EXP", "Certification Expiration Date", DataType.Date, 2, 25, 1);
            file.AddField(field);
            // BCD fields here vary in length, so each offset has to be summed by hand. PART_HGT is
            // 2 bytes at 27, PART_WGT 3 at 29, PART_HCT 1 at 32, and PART_HGB 2 at 33, which ends
            // at 35 where MEASURE_DT begins.
            field = new Field("PART_HGT", "Height", DataType.BCD, 2, 27, 1);
            file.AddField(field);
            field = new Field("PART_WGT", "Weight", DataType.BCD, 3, 29, 1);
            file.AddField(field);
            field = new Field("PART_HCT", "HCT", DataType.BCD, 1, 32, 1);
            file.AddField(field);
            field = new Field("PART_HGB", "HGB", DataType.BCD, 2, 33, 1);
            file.AddField(field);
            field = new Field("MEASURE_DT", "Measure Date", DataType.Date, 2, 35, 1);
            file.AddField(field);
            field = new Field("CATEGORY", "Category Code", DataType.Character, 1, 37, 1);
            file.AddField(field);
            field = new Field("PRIORITY", "Priority Code", DataType.Character, 1, 38, 1);
            file.AddField(field);
            // The final Reserved block covers 39–46, so record 1 ends at 47 bytes. That matches
            // the record length given to the constructor.
            field = new Field("EFCLIENTCERT_RESERVED", "Reserved", DataType.Character, 8, 39, 1);
            file.AddField(field);
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Linear-fixed file with values 12 and 175; its size value 0x0840 is 2112, which
            // equals 12 × (175 + 1). It describes two record layouts. Record 1 holds PART_ID and
            // entries 1–20, and record 2 holds entries 21–40; both layouts total 175 bytes.
            file = new File("EFCLIENTIMMUN", new UInt16[] { 0x3F00, 0x1300 }, 0x1306, false, 0x0840, FileType.LinearFixed, new AccessCode("WICSC3"), new AccessCode("WICSC4"), new AccessCode("WICSC4"), 12, 175);
            field = new Field("PART_ID", "ID Number", DataType.BCD, 8, 0, 1, false);
            file.AddField(field);
            // Each entry is an 8-byte group: a 5-byte code, a 2-byte date and a 1-byte reaction.
            // In record 1, entry n starts at 8 + 8 × (n − 1), after the 8-byte PART_ID. For
            // example, entry 20 starts at 8 + 152 = 160, with its date at 165 and its reaction at
            // 167.
            field = new Field("IMMUN_CODE1", "Immunization Code 1", DataType.Character, 5, 8, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE1", "Immunization Date 1", DataType.Date, 2, 13, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT1", "Immunization Reaction 1", DataType.Character, 1, 15, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE2", "Immunization Code 2", DataType.Character, 5, 16, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE2", "Immunization Date 2", DataType.Date, 2, 21, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT2", "Immunization Reaction 2", DataType.Character, 1, 23, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE3", "Immunization Code 3", DataType.Character, 5, 24, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE3", "Immunization Date 3", DataType.Date, 2, 29, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT3", "Immunization Reaction 3", DataType.Character, 1, 31, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE4", "Immunization Code 4", DataType.Character, 5, 32, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE4", "Immunization Date 4", DataType.Date, 2, 37, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT4", "Immunization Reaction 4", DataType.Character, 1, 39, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE5", "Immunization Code 5", DataType.Character, 5, 40, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE5", "Immunization Date 5", DataType.Date, 2, 45, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT5", "Immunization Reaction 5", DataType.Character, 1, 47, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE6", "Immunization Code 6", DataType.Character, 5, 48, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE6", "Immunization Date 6", DataType.Date, 2, 53, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT6", "Immunization Reaction 6", DataType.Character, 1, 55, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE7", "Immunization Code 7", DataType.Character, 5, 56, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE7", "Immunization Date 7", DataType.Date, 2, 61, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT7", "Immunization Reaction 7", DataType.Character, 1, 63, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE8", "Immunization Code 8", DataType.Character, 5, 64, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE8", "Immunization Date 8", DataType.Date, 2, 69, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT8", "Immunization Reaction 8", DataType.Character, 1, 71, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE9", "Immunization Code 9", DataType.Character, 5, 72, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE9", "Immunization Date 9", DataType.Date, 2, 77, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT9", "Immunization Reaction 9", DataType.Character, 1, 79, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE10", "Immunization Code 10", DataType.Character, 5, 80, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE10", "Immunization Date 10", DataType.Date, 2, 85, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT10", "Immunization Reaction 10", DataType.Character, 1, 87, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE11", "Immunization Code 11", DataType.Character, 5, 88, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE11", "Immunization Date 11", DataType.Date, 2, 93, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT11", "Immunization Reaction 11", DataType.Character, 1, 95, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE12", "Immunization Code 12", DataType.Character, 5, 96, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE12", "Immunization Date 12", DataType.Date, 2, 101, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT12", "Immunization Reaction 12", DataType.Character, 1, 103, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE13", "Immunization Code 13", DataType.Character, 5, 104, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE13", "Immunization Date 13", DataType.Date, 2, 109, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT13", "Immunization Reaction 13", DataType.Character, 1, 111, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE14", "Immunization Code 14", DataType.Character, 5, 112, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE14", "Immunization Date 14", DataType.Date, 2, 117, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT14", "Immunization Reaction 14", DataType.Character, 1, 119, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE15", "Immunization Code 15", DataType.Character, 5, 120, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE15", "Immunization Date 15", DataType.Date, 2, 125, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT15", "Immunization Reaction 15", DataType.Character, 1, 127, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE16", "Immunization Code 16", DataType.Character, 5, 128, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE16", "Immunization Date 16", DataType.Date, 2, 133, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT16", "Immunization Reaction 16", DataType.Character, 1, 135, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE17", "Immunization Code 17", DataType.Character, 5, 136, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE17", "Immunization Date 17", DataType.Date, 2, 141, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT17", "Immunization Reaction 17", DataType.Character, 1, 143, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE18", "Immunization Code 18", DataType.Character, 5, 144, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE18", "Immunization Date 18", DataType.Date, 2, 149, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT18", "Immunization Reaction 18", DataType.Character, 1, 151, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE19", "Immunization Code 19", DataType.Character, 5, 152, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE19", "Immunization Date 19", DataType.Date, 2, 157, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT19", "Immunization Reaction 19", DataType.Character, 1, 159, 1);
            file.AddField(field);
            field = new Field("IMMUN_CODE20", "Immunization Code 20", DataType.Character, 5, 160, 1);
            file.AddField(field);
            field = new Field("IMMUN_DATE20", "Immunization Date 20", DataType.Date, 2, 165, 1);
            file.AddField(field);
            field = new Field("IMMUN_REACT20", "Immunization Reaction 20", DataType.Character, 1, 167, 1);
            file.AddField(field);
            // Entry 20 ends at 168, so this 7-byte block covers 168–174. That fills record 1 to
            // exactly 175 bytes.
            field = new Field("EFCLIENTIMMUN_RESERVED1", "Reserved", DataType.Character, 7, 168, 1);
            file.AddField(field);

            // Record 2 has no PART_ID, so offsets restart at 0. Entry 21 + k starts at 8 × k; for
            // example, entry 40 (k = 19) starts at 152 and its reaction byte is at 159.
            field = new Field("IMMUN_CODE21", "Immunization Code 21", DataType.Character, 5, 0, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE21", "Immunization Date 21", DataType.Date, 2, 5, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT21", "Immunization Reaction 21", DataType.Character, 1, 7, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE22", "Immunization Code 22", DataType.Character, 5, 8, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE22", "Immunization Date 22", DataType.Date, 2, 13, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT22", "Immunization Reaction 22", DataType.Character, 1, 15, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE23", "Immunization Code 23", DataType.Character, 5, 16, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE23", "Immunization Date 23", DataType.Date, 2, 21, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT23", "Immunization Reaction 23", DataType.Character, 1, 23, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE24", "Immunization Code 24", DataType.Character, 5, 24, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE24", "Immunization Date 24", DataType.Date, 2, 29, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT24", "Immunization Reaction 24", DataType.Character, 1, 31, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE25", "Immunization Code 25", DataType.Character, 5, 32, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE25", "Immunization Date 25", DataType.Date, 2, 37, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT25", "Immunization Reaction 25", DataType.Character, 1, 39, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE26", "Immunization Code 26", DataType.Character, 5, 40, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE26", "Immunization Date 26", DataType.Date, 2, 45, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT26", "Immunization Reaction 26", DataType.Character, 1, 47, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE27", "Immunization Code 27", DataType.Character, 5, 48, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE27", "Immunization Date 27", DataType.Date, 2, 53, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT27", "Immunization Reaction 27", DataType.Character, 1, 55, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE28", "Immunization Code 28", DataType.Character, 5, 56, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE28", "Immunization Date 28", DataType.Date, 2, 61, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT28", "Immunization Reaction 28", DataType.Character, 1, 63, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE29", "Immunization Code 29", DataType.Character, 5, 64, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE29", "Immunization Date 29", DataType.Date, 2, 69, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT29", "Immunization Reaction 29", DataType.Character, 1, 71, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE30", "Immunization Code 30", DataType.Character, 5, 72, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE30", "Immunization Date 30", DataType.Date, 2, 77, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT30", "Immunization Reaction 30", DataType.Character, 1, 79, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE31", "Immunization Code 31", DataType.Character, 5, 80, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE31", "Immunization Date 31", DataType.Date, 2, 85, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT31", "Immunization Reaction 31", DataType.Character, 1, 87, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE32", "Immunization Code 32", DataType.Character, 5, 88, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE32", "Immunization Date 32", DataType.Date, 2, 93, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT32", "Immunization Reaction 32", DataType.Character, 1, 95, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE33", "Immunization Code 33", DataType.Character, 5, 96, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE33", "Immunization Date 33", DataType.Date, 2, 101, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT33", "Immunization Reaction 33", DataType.Character, 1, 103, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE34", "Immunization Code 34", DataType.Character, 5, 104, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE34", "Immunization Date 34", DataType.Date, 2, 109, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT34", "Immunization Reaction 34", DataType.Character, 1, 111, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE35", "Immunization Code 35", DataType.Character, 5, 112, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE35", "Immunization Date 35", DataType.Date, 2, 117, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT35", "Immunization Reaction 35", DataType.Character, 1, 119, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE36", "Immunization Code 36", DataType.Character, 5, 120, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE36", "Immunization Date 36", DataType.Date, 2, 125, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT36", "Immunization Reaction 36", DataType.Character, 1, 127, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE37", "Immunization Code 37", DataType.Character, 5, 128, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE37", "Immunization Date 37", DataType.Date, 2, 133, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT37", "Immunization Reaction 37", DataType.Character, 1, 135, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE38", "Immunization Code 38", DataType.Character, 5, 136, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE38", "Immunization Date 38", DataType.Date, 2, 141, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT38", "Immunization Reaction 38", DataType.Character, 1, 143, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE39", "Immunization Code 39", DataType.Character, 5, 144, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE39", "Immunization Date 39", DataType.Date, 2, 149, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT39", "Immunization Reaction 39", DataType.Character, 1, 151, 2);
            file.AddField(field);
            field = new Field("IMMUN_CODE40", "Immunization Code 40", DataType.Character, 5, 152, 2);
            file.AddField(field);
            field = new Field("IMMUN_DATE40", "Immunization Date 40", DataType.Date, 2, 157, 2);
            file.AddField(field);
            field = new Field("IMMUN_REACT40", "Immunization Reaction 40", DataType.Character, 1, 159, 2);
            file.AddField(field);

            // Entry 40 ends at 160, so this 15-byte block covers 160–174. That makes record 2 the
            // same 175 bytes as record 1.
            field = new Field("EFCLIENTIMMUN_RESERVED2", "Reserved", DataType.Character, 15, 160, 2);
            file.AddField(field);
            // Both record layouts belong to one File object, so this single registration covers
            // entries 1–40.
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Linear-fixed file with values 5 and 219; its size value 0x044C is 1100, which equals
            // 5 × (219 + 1). All its fields are in record 1.
            file = new File("EFWICFP", new UInt16[] { 0x3F00, 0x1300 }, 0x1307, false, 0x044C, FileType.LinearFixed, new AccessCode("WICSC5"), new AccessCode("WICSC6"), new AccessCode("WICSC6"), 5, 219);
            // The header is two 2-byte dates at 0 and 2, a 3-byte BCD at 4, a date at 7 and a
            // 2-byte BCD at 9. That puts the first item at offset 11.
            field = new Field("START_DATE", "First Redeem Date", DataType.Date, 2, 0, 1);
            file.AddField(field);
            field = new Field("END_DATE", "End Date", DataType.Date, 2, 2, 1);
            file.AddField(field);
            // ISS_SITEID and ISS_TIME pass the trailing false that the surrounding fields omit.
            field = new Field("ISS_SITEID", "Issuing Site Id", DataType.BCD, 3, 4, 1, false);
            file.AddField(field);
            field = new Field("ISS_DATE", "Issuing Date", DataType.Date, 2, 7, 1);
            file.AddField(field);
            field = new Field("ISS_TIME", "Issuing Time", DataType.BCD, 2, 9, 1, false);
            file.AddField(field);
            // Forty 5-byte BCD items laid end to end. Item n starts at 11 + 5 × (n − 1), so item
            // 40 starts at 206 and ends at 210.
            field = new Field("ITEM_1", "Item 1", DataType.BCD, 5, 11, 1);
            file.AddField(field);
            field = new Field("ITEM_2", "Item 2", DataType.BCD, 5, 16, 1);
            file.AddField(field);
            field = new Field("ITEM_3", "Item 3", DataType.BCD, 5, 21, 1);
            file.AddField(field);
            field = new Field("ITEM_4", "Item 4", DataType.BCD, 5, 26, 1);
            file.AddField(field);
            field = new Field("ITEM_5", "Item 5", DataType.BCD, 5, 31, 1);
            file.AddField(field);
            field = new Field("ITEM_6", "Item 6", DataType.BCD, 5, 36, 1);
            file.AddField(field);
            field = new Field("ITEM_7", "Item 7", DataType.BCD, 5, 41, 1);
            file.AddField(field);
            field = new Field("ITEM_8", "Item 8", DataType.BCD, 5, 46, 1);
            file.AddField(field);
            field = new Field("ITEM_9", "Item 9", DataType.BCD, 5, 51, 1);
            file.AddField(field);
            field = new Field("ITEM_10", "Item 10", DataType.BCD, 5, 56, 1);
            file.AddField(field);
            field = new Field("ITEM_11", "Item 11", DataType.BCD, 5, 61, 1);
            file.AddField(field);
            field = new Field("ITEM_12", "Item 12", DataType.BCD, 5, 66, 1);
            file.AddField(field);
            field = new Field("ITEM_13", "Item 13", DataType.BCD, 5, 71, 1);
            file.AddField(field);
            field = new Field("ITEM_14", "Item 14", DataType.BCD, 5, 76, 1);
            file.AddField(field);
            field = new Field("ITEM_15", "Item 15", DataType.BCD, 5, 81, 1);
            file.AddField(field);
            field = new Field("ITEM_16", "Item 16", DataType.BCD, 5, 86, 1);
            file.AddField(field);
            field = new Field("ITEM_17", "Item 17", DataType.BCD, 5, 91, 1);
            file.AddField(field);
            field = new Field("ITEM_18", "Item 18", DataType.BCD, 5, 96, 1);
            file.AddField(field);
            field = new Field("ITEM_19", "Item 19", DataType.BCD, 5, 101, 1);
            file.AddField(field);
            field = new Field("ITEM_20", "Item 20", DataType.BCD, 5, 106, 1);
            file.AddField(field);
            field = new Field("ITEM_21", "Item 21", DataType.BCD, 5, 111, 1);
            file.AddField(field);
            field = new Field("ITEM_22", "Item 22", DataType.BCD, 5, 116, 1);
            file.AddField(field);
            field = new Field("ITEM_23", "Item 23", DataType.BCD, 5, 121, 1);
            file.AddField(field);
            field = new Field("ITEM_24", "Item 24", DataType.BCD, 5, 126, 1);
            file.AddField(field);
            field = new Field("ITEM_25", "Item 25", DataType.BCD, 5, 131, 1);
            file.AddField(field);
            field = new Field("ITEM_26", "Item 26", DataType.BCD, 5, 136, 1);
            file.AddField(field);
            field = new Field("ITEM_27", "Item 27", DataType.BCD, 5, 141, 1);
            file.AddField(field);
            field = new Field("ITEM_28", "Item 28", DataType.BCD, 5, 146, 1);
            file.AddField(field);
            field = new Field("ITEM_29", "Item 29", DataType.BCD, 5, 151, 1);
            file.AddField(field);
            field = new Field("ITEM_30", "Item 30", DataType.BCD, 5, 156, 1);
            file.AddField(field);
            field = new Field("ITEM_31", "Item 31", DataType.BCD, 5, 161, 1);
            file.AddField(field);
            field = new Field("ITEM_32", "Item 32", DataType.BCD, 5, 166, 1);
            file.AddField(field);
            field = new Field("ITEM_33", "Item 33", DataType.BCD, 5, 171, 1);
            file.AddField(field);
            field = new Field("ITEM_34", "Item 34", DataType.BCD, 5, 176, 1);
            file.AddField(field);
            field = new Field("ITEM_35", "Item 35", DataType.BCD, 5, 181, 1);
            file.AddField(field);
            field = new Field("ITEM_36", "Item 36", DataType.BCD, 5, 186, 1);
            file.AddField(field);
            field = new Field("ITEM_37", "Item 37", DataType.BCD, 5, 191, 1);
            file.AddField(field);
            field = new Field("ITEM_38", "Item 38", DataType.BCD, 5, 196, 1);
            file.AddField(field);
            field = new Field("ITEM_39", "Item 39", DataType.BCD, 5, 201, 1);
            file.AddField(field);
            field = new Field("ITEM_40", "Item 40", DataType.BCD, 5, 206, 1);
            file.AddField(field);
            // DRF is a single Byte at offset 218. Its end, 219, equals the record length passed to
            // the constructor. No field is declared for offsets 211–217.
            field = new Field("DRF", "DRF", DataType.Byte, 1, 218, 1);
            file.AddField(field);
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Transparent file with fields only, no record numbers. Its five fields cover offsets
            // 0–7, while its size value is 0x0010 (16). Its three access codes differ from one
            // another, unlike most entries, where the last two match.
            file = new File("EFWICFPACCESS", new UInt16[] { 0x3F00, 0x1300 }, 0x1308, false, 0x0010, FileType.Transparent, new AccessCode("WICSC5"), new AccessCode("WICSC5"), new AccessCode("WICSC7"));
            field = new Field("AUTH_DATE", "Authorization Date", DataType.Date, 2, 0);
            file.AddField(field);
            field = new Field("STCH_DATE", "Grocer Status Date", DataType.Date, 2, 2);
            file.AddField(field);
            // Byte fields are declared with length 1, so each takes a single offset. STCH_CODE is
            // at 4 between two 2-byte dates, and HLL_BYTE is at 7.
            field = new Field("STCH_CODE", "Grocer Status Reason", DataType.Byte, 1, 4);
            file.AddField(field);
            field = new Field("HLL_DATE", "Hot Card Date", DataType.Date, 2, 5);
            file.AddField(field);
            field = new Field("HLL_BYTE", "Hot Card Reason", DataType.Byte, 1, 7);
            file.AddField(field);
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Root entry with an empty path and id 0x3F00. Every other path in this table begins
            // with that id. It has no fields and a size value of 0, so GetFields returns whatever
            // the File holds when no field was added.
            file = new File("MF", new UInt16[0], 0x3F00, true, 0x0000, FileType.Master, new AccessCode("OPEN"), new AccessCode("LOCKED"), new AccessCode("LOCKED"));
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Id 0x1300 is the second path element of every file whose path is {0x3F00, 0x1300}.
            // This entry's own path holds only the root id.
            file = new File("DFWIC", new UInt16[] { 0x3F00 }, 0x1300, true, 0x0000, FileType.Dedicated, new AccessCode("NONE"), new AccessCode("NONE"), new AccessCode("NONE"));
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Id 0x0100 is the parent id in the paths of EFISSUER and EFCARD. Like DFWIC, it has
            // no fields and is one of the four entries that pass true as the fourth argument.
            file = new File("DFSYSTEM", new UInt16[] { 0x3F00 }, 0x0100, true, 0x0000, FileType.Dedicated, new AccessCode("NONE"), new AccessCode("NONE"), new AccessCode("NONE"));
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // A single 10-byte Binary field fills the whole 0x000A size value, under the path
            // {0x3F00, 0x0100}.
            file = new File("EFISSUER", new UInt16[] { 0x3F00, 0x0100 }, 0x0102, false, 0x000A, FileType.Transparent, new AccessCode("NONE"), new AccessCode("NONE"), new AccessCode("NONE"));
            field = new Field("PAN", "Pan", DataType.Binary, 10, 0);
            file.AddField(field);
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // A single 8-byte Binary field matches the 0x0008 size value. The file id 0x0101 is
            // stored under the key "0101".
            file = new File("EFCARD", new UInt16[] { 0x3F00, 0x0100 }, 0x0101, false, 0x0008, FileType.Transparent, new AccessCode("NONE"), new AccessCode("NONE"), new AccessCode("NONE"));
            field = new Field("CSN", "Card Serial Number", DataType.Binary, 8, 0);
            file.AddField(field);
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Two 4-byte Binary fields at 0 and 4 fill the 8-byte size value. The second reuses
            // the field name "Reserved" from EFHHDEMOG; field names are looked up per file through
            // GetField, so the two do not collide.
            file = new File("EFWICTRANSCTR", new UInt16[] { 0x3F00, 0x1300 }, 0x1309, false, 0x0008, FileType.Transparent, new AccessCode("WICSC5"), new AccessCode("WICSC6"), new AccessCode("WICSC6"));
            field = new Field("CTC", "Transaction Counter", DataType.Binary, 4, 0);
            file.AddField(field);
            field = new Field("Reserved", "Reserved", DataType.Binary, 4, 4);
            file.AddField(field);
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Although listed under DFWIC's path and given a separate id, this entry uses
            // FileType.Dedicated with size 0 and no fields. It is still reachable through both
            // tables and appears in FilesSortedByName.
            file = new File("EFWICKEYS", new UInt16[] { 0x3F00, 0x1300 }, 0x130A, false, 0x0000, FileType.Dedicated, new AccessCode("NONE"), new AccessCode("NONE"), new AccessCode("NONE"));
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);

            // Final registration, an Elementary-type entry directly under the root path, with the
            // fourth argument true and no fields. Insertion order does not affect
            // FilesSortedByName, which sorts its copy, so new entries can be added anywhere in
            // this method.
            file = new File("EFCARDSC", new UInt16[] { 0x3F00 }, 0x3F02, true, 0x0000, FileType.Elementary, new AccessCode("NONE"), new AccessCode("NONE"), new AccessCode("NONE"));
            filesByName.Add(file.FileName, file);
            filesById.Add(file.FileId.ToString("X4"), file);
        }
    }
}
