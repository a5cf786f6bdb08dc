/*
 * Static builders that look up a named file definition through WICData.GetFile and wrap it in the
 * matching controller. File-wide controllers take every field from the definition. Record-based
 * controllers get an explicit, ordered list of field names. The immunization builder splits its
 * names across two arrays, and the admin controller defines its own records.
 */
namespace RentaRa.WICReader.Controllers
{
    internal class ControllersFactory
    {
        /// <summary>
        /// Whole household demographics file handled as one flat set of fields, seeded from the
        /// file definition.
        /// </summary>
        public static FileController CreateHouseholdDemographicsController()
        {
            return new FileController(WICData.GetFile("EFHHDEMOG"));
        }

        public static RecordsController CreateClientDemographicsController()
        {
            // Field names this records controller is given, in this order, starting with PART_ID.
            return new RecordsController(WICData.GetFile("EFCLIENTDEMOG"),
                new string[] { "PART_ID", "PARTFIRST", "PARTLAST", "PARTMID", "PARTDOB", "CLIENTGENDER" });
        }

        public static RecordsController CreateClientCertificationController()
        {
            // Certification fields given in this order: id, three risks, package, dates and
            // measurements, then category and priority.
            return new RecordsController(WICData.GetFile("EFCLIENTCERT"),
                new string[] { "PART_ID", "RISK_1", "RISK_2", "RISK_3", "FOOD_PKG", "RX_EXP", "CERT_DT", "CERT_EXP",
                                "PART_HGT", "PART_WGT", "PART_HCT", "PART_HGB", "MEASURE_DT", "CATEGORY", "PRIORITY" });
        }

        public static ImmunizationRecordsController CreateClientImmunizationController()
        {
            // The immunization data is split into two name lists. The first holds PART_ID and
            // slots 1–20 (1 + 20×3 = 61 names). The second holds slots 21–40 (60 names) with no
            // PART_ID. This matches the 1–20 and 21–40 split in
            // ClientImmunizationRecordController.
            File file = WICData.GetFile("EFCLIENTIMMUN");
            // Each slot n is the triple IMMUN_CODEn, IMMUN_DATEn, IMMUN_REACTn.
            // ClientImmunizationRecordController treats a slot as filled by looking at IMMUN_CODEn
            // only.
            string[] fieldsName = new string[]{"PART_ID", "IMMUN_CODE1", "IMMUN_DATE1", "IMMUN_REACT1", "IMMUN_CODE2", 
                            "IMMUN_DATE2", "IMMUN_REACT2", "IMMUN_CODE3", "IMMUN_DATE3", "IMMUN_REACT3", "IMMUN_CODE4", "IMMUN_DATE4", 
                            "IMMUN_REACT4", "IMMUN_CODE5", "IMMUN_DATE5", "IMMUN_REACT5", "IMMUN_CODE6", 
                            "IMMUN_DATE6", "IMMUN_REACT6", "IMMUN_CODE7", "IMMUN_DATE7", 
                            "IMMUN_REACT7", "IMMUN_CODE8", "IMMUN_DATE8", "IMMUN_REACT8", "IMMUN_CODE9", 
                            "IMMUN_DATE9", "IMMUN_REACT9", "IMMUN_CODE10", "IMMUN_DATE10", "IMMUN_REACT10", 
                            "IMMUN_CODE11", "IMMUN_DATE11", "IMMUN_REACT11", "IMMUN_CODE12", 
                            "IMMUN_DATE12", "IMMUN_REACT12", "IMMUN_CODE13", "IMMUN_DATE13", 
                            "IMMUN_REACT13", "IMMUN_CODE14", "IMMUN_DATE14", "IMMUN_REACT14", "IMMUN_CODE15", 
                            "IMMUN_DATE15", "IMMUN_REACT15", "IMMUN_CODE16", "IMMUN_DATE16", "IMMUN_REACT16", 
                            "IMMUN_CODE17", "IMMUN_DATE17", "IMMUN_REACT17", "IMMUN_CODE18", 
                            "IMMUN_DATE18", "IMMUN_REACT18", "IMMUN_CODE19", 
                            "IMMUN_DATE19", "IMMUN_REACT19", "IMMUN_CODE20", "IMMUN_DATE20", "IMMUN_REACT20"};

            // Slots 21–40 keep the same triple pattern. Renaming any entry breaks the "IMMUN_CODE"
            // + number lookups in the record controller.
            string[] childFieldsName = new string[]{"IMMUN_CODE21", "IMMUN_DATE21", "IMMUN_REACT21", "IMMUN_CODE22", 
                            "IMMUN_DATE22", "IMMUN_REACT22", "IMMUN_CODE23", "IMMUN_DATE23", "IMMUN_REACT23", "IMMUN_CODE24", "IMMUN_DATE24", 
                            "IMMUN_REACT24", "IMMUN_CODE25", "IMMUN_DATE25", "IMMUN_REACT25", "IMMUN_CODE26", 
                            "IMMUN_DATE26", "IMMUN_REACT26", "IMMUN_CODE27", "IMMUN_DATE27", 
                            "IMMUN_REACT27", "IMMUN_CODE28", "IMMUN_DATE28", "IMMUN_REACT28", "IMMUN_CODE29", 
                            "IMMUN_DATE29", "IMMUN_REACT29", "IMMUN_CODE30", "IMMUN_DATE30", "IMMUN_REACT30", 
                            "IMMUN_CODE31", "IMMUN_DATE31", "IMMUN_REACT31", "IMMUN_CODE32", 
                            "IMMUN_DATE32", "IMMUN_REACT32", "IMMUN_CODE33", "IMMUN_DATE33", 
                            "IMMUN_REACT33", "IMMUN_CODE34", "IMMUN_DATE34", "IMMUN_REACT34", "IMMUN_CODE35", 
                            "IMMUN_DATE35", "IMMUN_REACT35", "IMMUN_CODE36", "IMMUN_DATE36", "IMMUN_REACT36", 
                            "IMMUN_CODE37", "IMMUN_DATE37", "IMMUN_REACT37", "IMMUN_CODE38", 
                            "IMMUN_DATE38", "IMMUN_REACT38", "IMMUN_CODE39", 
                            "IMMUN_DATE39", "IMMUN_REACT39", "IMMUN_CODE40", "IMMUN_DATE40", "IMMUN_REACT40"};

            return new ImmunizationRecordsController(file, fieldsName, childFieldsName);
        }

        public static FoodPackageRecordsController CreateFoodPackageController()
        { 
            // Issue header fields, then ITEM_1 to ITEM_40, then DRF. The ITEM_n names must match
            // FoodPackageItemFacade, which builds "ITEM_" + index.
            return new FoodPackageRecordsController( WICData.GetFile("EFWICFP"), 
                                                    new string[] {"START_DATE", "END_DATE", "ISS_SITEID", "ISS_DATE", "ISS_TIME", "ITEM_1", 
                                                        "ITEM_2", "ITEM_3", "ITEM_4", "ITEM_5", "ITEM_6", "ITEM_7", "ITEM_8", "ITEM_9", "ITEM_10", "ITEM_11",
                                                        "ITEM_12", "ITEM_13", "ITEM_14", "ITEM_15", "ITEM_16", "ITEM_17", "ITEM_18", "ITEM_19", "ITEM_20", "ITEM_21",
                                                        "ITEM_22", "ITEM_23", "ITEM_24", "ITEM_25", "ITEM_26", "ITEM_27", "ITEM_28", "ITEM_29", "ITEM_30", "ITEM_31",
                                                        "ITEM_32", "ITEM_33", "ITEM_34", "ITEM_35", "ITEM_36", "ITEM_37", "ITEM_38", "ITEM_39", "ITEM_40", "DRF"});
        }

        public static FileController CreateFoodPackageAccessController()
        {
            // Food package access file handled as one flat set of fields, read and written like
            // household demographics.
            return new FileController(WICData.GetFile("EFWICFPACCESS"));
        }

        public static EFWICAdminRecordsController CreateEFWICAdminRecordsController()
        {
            // No field list here: the admin controller builds its own three records.
            return new EFWICAdminRecordsController(WICData.GetFile("EFWICADMIN"));
        }
    }
}
