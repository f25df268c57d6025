/*
 * Converts numeric HART identifiers for manufacturers, device types and engineering units into
 * display text, and converts display text back into those identifiers. Three private arrays of
 * code/name pairs are filled when an instance is constructed, and six public methods each scan one
 * of them. No method writes to the tables, so the calls need no particular order and do not affect
 * one another. Forward lookups return a table name or a fixed fallback string, and reverse lookups
 * return a code or UNKNOWN_HART_ID. The device lookup differs from the others: it treats each
 * stored code as a manufacturer byte and a device byte packed together, instead of comparing the
 * code whole.
 */
using System;


namespace ViatorCheckBT
{
     /// <summary>
     /// Lookup tables between numeric HART codes and display names, each with a forward lookup
     /// (code to name) and a reverse lookup (name to code). Every lookup is a linear scan, and the
     /// first entry that matches in table order wins. So when codes or names repeat, their order in
     /// the tables decides the result. The tables are instance fields, so each instance of this
     /// class builds its own copies of the arrays.
     /// </summary>
     class HART_ID_Info
    {
        
        /// <summary>
        /// Reverse lookups return this value when a name is not found. No entry in any table uses
        /// code 0, so a 0 result cannot be mistaken for a real match.
        /// </summary>
        public const int UNKNOWN_HART_ID = 0;



        /// <summary>
        /// One code/name pair. This is a value type, so the foreach loops below work on copies, and
        /// changing the loop variable would not change the table.
        /// </summary>
        public struct INDEX_STRING_STRUCT
        {
            /// <summary>
            /// Numeric side of a pair. The forward lookups compare it for equality, and the reverse
            /// lookups return it unchanged. Its meaning depends on which table holds the pair: a
            /// manufacturer code (up to 0x6019 here), a 16-bit packed manufacturer/device code, or
            /// a unit code below 0x100. A default-constructed struct leaves it at 0, the same value
            /// as UNKNOWN_HART_ID, but no table entry is built that way.
            /// </summary>
            public int nID;
            /// <summary>
            /// Display side of a pair. The reverse lookups compare it with the string == operator,
            /// which compares characters ordinally and case-sensitively rather than comparing
            /// references. So two separately built strings with the same text still match. A null
            /// argument matches only a null name, and every entry here has a literal name, so a
            /// null argument always falls through to UNKNOWN_HART_ID.
            /// </summary>
            public String strName;

            /// <summary>
            /// Positional constructor used by every table initializer, with the code first and the
            /// name second. In C#, a struct constructor like this must assign every field before it
            /// returns, which is why both assignments are here; a field added later would need its
            /// own assignment too. Nothing is checked, so any int and any string reference,
            /// including null, are accepted.
            /// </summary>
            public INDEX_STRING_STRUCT(int id, String name)
            {
                // Copied as given, with no range check. A table entry could therefore store 0,
                // even though the reverse lookups use 0 to mean no match; the tables avoid that
                // value.
                nID = id;
                // Only the reference is stored. Strings are immutable in .NET, so sharing the
                // reference with the literal in the initializer cannot let the name change later.
                strName = name;
            }
        }



        /// <summary>
        /// Manufacturer codes paired with names. Codes are not contiguous: numbers such as 141-144
        /// and 170 are skipped, and a separate block starts at 0x6000. Some names appear under more
        /// than one code (for example "ABB Automation" at 22 and 26, "Metso Automation" at 47 and
        /// 87, "Action Instruments" at 118 and 137). Names are matched exactly, so spelling
        /// variants such as "Elsag Bailey" (5) and "Elsag Baily" (18) count as different names.
        /// </summary>
        private INDEX_STRING_STRUCT[] HartManufacturerTable = new INDEX_STRING_STRUCT[]
                {
                        new INDEX_STRING_STRUCT (1, "Acromag"),
                        new INDEX_STRING_STRUCT (2, "Allen Bradley"),
                        new INDEX_STRING_STRUCT (3, "Ametek"),
                        new INDEX_STRING_STRUCT (4, "Analog Devices"),
                        new INDEX_STRING_STRUCT (5, "Elsag Bailey"),
                        new INDEX_STRING_STRUCT (6, "Beckman"),
                        new INDEX_STRING_STRUCT (7, "Bell Microsensor"),
                        new INDEX_STRING_STRUCT (8, "Bourns"),
                        new INDEX_STRING_STRUCT (9, "Bristol Babcock"),
                        new INDEX_STRING_STRUCT (10, "Brooks Instrument"),
                        new INDEX_STRING_STRUCT (11, "Chessell"),
                        new INDEX_STRING_STRUCT (12, "Combustion Engineering"),
                        new INDEX_STRING_STRUCT (13, "Daniel Industries"),
                        new INDEX_STRING_STRUCT (14, "Delta"),
                        new INDEX_STRING_STRUCT (15, "Dieterich Standard"),
                        new INDEX_STRING_STRUCT (16, "Dohrmann"),
                        new INDEX_STRING_STRUCT (17, "Endress and Hauser"),
                        new INDEX_STRING_STRUCT (18, "Elsag Baily"),
                        new INDEX_STRING_STRUCT (19, "Fisher Controls"),
                        new INDEX_STRING_STRUCT (20, "Foxboro"),
                        new INDEX_STRING_STRUCT (21, "Fuji"),
                        new INDEX_STRING_STRUCT (22, "ABB Automation"),
                        new INDEX_STRING_STRUCT (23, "Honeywell"),
                        new INDEX_STRING_STRUCT (24, "ITT Barton"),
                        new INDEX_STRING_STRUCT (25, "KayRay Sensall"),
                        new INDEX_STRING_STRUCT (26, "ABB Automation"),
                        new INDEX_STRING_STRUCT (27, "Leeds and Northrup"),
                        new INDEX_STRING_STRUCT (28, "Leslie"),
                        new INDEX_STRING_STRUCT (29, "M System Co"),
                        new INDEX_STRING_STRUCT (30, "Measurex"),
                        new INDEX_STRING_STRUCT (31, "Micro Motion"),
                        new INDEX_STRING_STRUCT (32, "Moore Industries"),
                        new INDEX_STRING_STRUCT (33, "Moore Products"),
                        new INDEX_STRING_STRUCT (34, "Ohkura Electric"),
                        new INDEX_STRING_STRUCT (35, "Paine"),
                        new INDEX_STRING_STRUCT (36, "Rochester Instrument Systems"),
                        new INDEX_STRING_STRUCT (37, "Ronan"),
                        new INDEX_STRING_STRUCT (38, "Rosemount"),
                        new INDEX_STRING_STRUCT (39, "Peek Measurement"),
                        new INDEX_STRING_STRUCT (40, "Schlumberger"),
                        new INDEX_STRING_STRUCT (41, "Sensall"),
                        new INDEX_STRING_STRUCT (42, "Siemens"),
                        new INDEX_STRING_STRUCT (43, "Weed"),
                        new INDEX_STRING_STRUCT (44, "Toshiba"),
                        new INDEX_STRING_STRUCT (45, "Transmation"),
                        new INDEX_STRING_STRUCT (46, "Rosemount Analytical"),
                        new INDEX_STRING_STRUCT (47, "Metso Automation"),
                        new INDEX_STRING_STRUCT (48, "Flowserve"),
                        new INDEX_STRING_STRUCT (49, "Varec"),
                        new INDEX_STRING_STRUCT (50, "Viatran"),
                        new INDEX_STRING_STRUCT (51, "Delta/Weed"),
                        new INDEX_STRING_STRUCT (52, "Westinghouse"),
                        new INDEX_STRING_STRUCT (53, "Xomox"),
                        new INDEX_STRING_STRUCT (54, "Yamatake"),
                        new INDEX_STRING_STRUCT (55, "Yokogawa"),
                        new INDEX_STRING_STRUCT (56, "Nuovo Pignone"),
                        new INDEX_STRING_STRUCT (57, "Promac"),
                        new INDEX_STRING_STRUCT (58, "Exac Corporation"),
                        new INDEX_STRING_STRUCT (59, "Meggitt Mobrey"),
                        new INDEX_STRING_STRUCT (60, "Arcom Control System"),
                        new INDEX_STRING_STRUCT (61, "Princo"),
                        new INDEX_STRING_STRUCT (62, "Smar"),
                        new INDEX_STRING_STRUCT (63, "Foxboro Eckardt"),
                        new INDEX_STRING_STRUCT (64, "Measurement Technology"),
                        new INDEX_STRING_STRUCT (65, "Applied System Technologies"),
                        new INDEX_STRING_STRUCT (66, "Samson"),
                        new INDEX_STRING_STRUCT (67, "Sparling Instruments"),
                        new INDEX_STRING_STRUCT (68, "Fireye"),
                        new INDEX_STRING_STRUCT (69, "Krohne"),
                        new INDEX_STRING_STRUCT (70, "Betz"),
                        new INDEX_STRING_STRUCT (71, "Druck"),
                        new INDEX_STRING_STRUCT (72, "SOR"),
                        new INDEX_STRING_STRUCT (73, "Elcon Instruments"),
                        new INDEX_STRING_STRUCT (74, "EMCO"),
                        new INDEX_STRING_STRUCT (75, "Termiflex"),
                        new INDEX_STRING_STRUCT (76, "VAF Instruments"),
                        new INDEX_STRING_STRUCT (77, "Westlock Controls"),
                        new INDEX_STRING_STRUCT (78, "Drexelbrook"),
                        new INDEX_STRING_STRUCT (79, "Saab Tank Control"),
                        new INDEX_STRING_STRUCT (80, "K-TEK"),
                        new INDEX_STRING_STRUCT (81, "Flowdata"),
                        new INDEX_STRING_STRUCT (82, "Draeger"),
                        new INDEX_STRING_STRUCT (83, "Raytek"),
                        new INDEX_STRING_STRUCT (84, "Siemens Milltronics PI"),
                        new INDEX_STRING_STRUCT (85, "BTG"),
                        new INDEX_STRING_STRUCT (86, "Magnetrol"),
                        new INDEX_STRING_STRUCT (87, "Metso Automation"),
                        new INDEX_STRING_STRUCT (88, "Milltronics"),
                        new INDEX_STRING_STRUCT (89, "HELIOS"),
                        new INDEX_STRING_STRUCT (90, "Anderson Instrument Company"),
                        new INDEX_STRING_STRUCT (91, "INOR"),
                        new INDEX_STRING_STRUCT (92, "Robertshaw"),
                        new INDEX_STRING_STRUCT (93, "Pepperal+Fuchs"),
                        new INDEX_STRING_STRUCT (94, "Accutech"),
                        new INDEX_STRING_STRUCT (95, "Flow Measurement"),
                        new INDEX_STRING_STRUCT (96, "Kamstrup"),
                        new INDEX_STRING_STRUCT (97, "Knick"),
                        new INDEX_STRING_STRUCT (98, "VEGA"),
                        new INDEX_STRING_STRUCT (99, "MTS Systems Corp"),
                        new INDEX_STRING_STRUCT (100, "Oval"),
                        new INDEX_STRING_STRUCT (101, "Masoneilan-Dresser"),
                        new INDEX_STRING_STRUCT (102, "BESTA"),
                        new INDEX_STRING_STRUCT (103, "Ohmart"),
                        new INDEX_STRING_STRUCT (104, "Harold Beck and Sons"),
                        new INDEX_STRING_STRUCT (105, "Rittmeyer Instrumentation"),
                        new INDEX_STRING_STRUCT (106, "Rossel Messtechnik"),
                        new INDEX_STRING_STRUCT (107, "WIKA"),
                        new INDEX_STRING_STRUCT (108, "Bopp & Reuther Heinrichs"),
                        new INDEX_STRING_STRUCT (109, "PR Electronics"),
                        new INDEX_STRING_STRUCT (110, "Jordan Controls"),
                        new INDEX_STRING_STRUCT (111, "Valcom s.r.l"),
                        new INDEX_STRING_STRUCT (112, "US Electric Motors"),
                        new INDEX_STRING_STRUCT (113, "Apparatebau Hundsbach"),
                        new INDEX_STRING_STRUCT (114, "Dynisco"),
                        new INDEX_STRING_STRUCT (115, "Spriano"),
                        new INDEX_STRING_STRUCT (116, "Direct Measurement"),
                        new INDEX_STRING_STRUCT (117, "Klay Instruments"),
                        new INDEX_STRING_STRUCT (118, "Action Instruments"),
                        new INDEX_STRING_STRUCT (119, "MMG Automatiky DTR"),
                        new INDEX_STRING_STRUCT (120, "Buerkert Fluid Control Systems"),
                        new INDEX_STRING_STRUCT (121, "AALIANT Process Mgt"),
                        new INDEX_STRING_STRUCT (122, "PONDUS INSTRUMENTS"),
                        new INDEX_STRING_STRUCT (123, "ZAP S.A. Ostrow Wielkopolski"),
                        new INDEX_STRING_STRUCT (124, "GLI"),
                        new INDEX_STRING_STRUCT (125, "Fisher-Rosemount Performance Technologies"),
                        new INDEX_STRING_STRUCT (126, "Paper Machine Components"),
                        new INDEX_STRING_STRUCT (127, "LABOM"),
                        new INDEX_STRING_STRUCT (128, "Danfoss"),
                        new INDEX_STRING_STRUCT (129, "Turbo"),
                        new INDEX_STRING_STRUCT (130, "TOKYO KEISO"),
                        new INDEX_STRING_STRUCT (131, "SMC"),
                        new INDEX_STRING_STRUCT (132, "Status Instruments"),
                        new INDEX_STRING_STRUCT (133, "Huakong"),
                        new INDEX_STRING_STRUCT (134, "Duon System"),
                        new INDEX_STRING_STRUCT (135, "Vortek Instruments, LLC"),
                        new INDEX_STRING_STRUCT (136, "AG Crosby"),
                        new INDEX_STRING_STRUCT (137, "Action Instruments"),
                        new INDEX_STRING_STRUCT (138, "Keystone Controls"),
                        new INDEX_STRING_STRUCT (139, "Thermo Electric Co"),
                        new INDEX_STRING_STRUCT (140, "ISE-Magtech"),
                        new INDEX_STRING_STRUCT (145, "DeZURIK"),
                        new INDEX_STRING_STRUCT (146, "Phase Dynamics"),
                        new INDEX_STRING_STRUCT (147, "WELLTECH SHANGHAI"),
                        new INDEX_STRING_STRUCT (148, "ENRAF"),
                        new INDEX_STRING_STRUCT (149, "4tech ASA"),
                        new INDEX_STRING_STRUCT (150, "Brandt Instruments"),
                        new INDEX_STRING_STRUCT (151, "Nivelco"),
                        new INDEX_STRING_STRUCT (152, "Camille Bauer"),
                        new INDEX_STRING_STRUCT (153, "Metran"),
                        new INDEX_STRING_STRUCT (154, "Milton Roy Co"),
                        new INDEX_STRING_STRUCT (155, "PMV"),
                        new INDEX_STRING_STRUCT (156, "Turck"),
                        new INDEX_STRING_STRUCT (157, "Panametrics"),
                        new INDEX_STRING_STRUCT (158, "R. Stahl"),
                        new INDEX_STRING_STRUCT (159, "Analytical Technology, Inc"),
                        new INDEX_STRING_STRUCT (160, "Fieldbus International"),
                        new INDEX_STRING_STRUCT (161, "BERTHOLD"),
                        new INDEX_STRING_STRUCT (162, "InterCorr"),
                        new INDEX_STRING_STRUCT (163, "China BRICONTE Co Ltd"),
                        new INDEX_STRING_STRUCT (164, "Electron Machine"),
                        new INDEX_STRING_STRUCT (165, "Sierra Instruments"),
                        new INDEX_STRING_STRUCT (166, "Fluid Components Intl"),
                        new INDEX_STRING_STRUCT (167, "Solid Applied Tech"),
                        new INDEX_STRING_STRUCT (168, "Meriam Instrument"),
                        new INDEX_STRING_STRUCT (169, "Invensys"),
                        new INDEX_STRING_STRUCT (171, "Tyco Valves & Controls"),
                        new INDEX_STRING_STRUCT (173, "J-Tec Associates"),
                        new INDEX_STRING_STRUCT (174, "Tracerco"),
                        new INDEX_STRING_STRUCT (176, "Phoenix Contact"),
                        new INDEX_STRING_STRUCT (178, "Amer. Level Instr."),
                        new INDEX_STRING_STRUCT (180, "YTC"),
                        new INDEX_STRING_STRUCT (181, "Pyromation Inc."),
                        new INDEX_STRING_STRUCT (182, "Satron Instruments"),
                        new INDEX_STRING_STRUCT (185, "BD Sensors"),
                        new INDEX_STRING_STRUCT (189, "Badger Meter"),
                        new INDEX_STRING_STRUCT (191, "GP:50"),
                        new INDEX_STRING_STRUCT (192, "Kongsberg Maritime"),
                        new INDEX_STRING_STRUCT (193, "ASA S.p.A."),
                        new INDEX_STRING_STRUCT (194, "Hengesbach"),
                        new INDEX_STRING_STRUCT (195, "Lanlian Instruments"),
                        new INDEX_STRING_STRUCT (196, "Spectrum Controls"),
                        new INDEX_STRING_STRUCT (197, "Kajaani Process Measurements"),
                        new INDEX_STRING_STRUCT (198, "FAFNIR"),
                        new INDEX_STRING_STRUCT (199, "SICK-MAIHAK"),
                        new INDEX_STRING_STRUCT (202, "Spirax Sarco Italy"),
                        new INDEX_STRING_STRUCT (204, "Tecfluid S.A."),
                        new INDEX_STRING_STRUCT (206, "Roost"),
                        new INDEX_STRING_STRUCT (207, "Koso"),
                        new INDEX_STRING_STRUCT (212, "SIC"),
                        new INDEX_STRING_STRUCT (213, "HACH LANGE"),
                        new INDEX_STRING_STRUCT (219, "Spectrex"),
                        new INDEX_STRING_STRUCT (223, "General Monitors, Inc."),
                        new INDEX_STRING_STRUCT (239, "HART Control Foundation"),
                        new INDEX_STRING_STRUCT (249, "HCF"),
                        new INDEX_STRING_STRUCT (0x6000, "ExSaf"),
                        new INDEX_STRING_STRUCT (0x6001, "SEOJIN INSTECH"),
                        new INDEX_STRING_STRUCT (0x6002, "TASI FLOW"),
                        new INDEX_STRING_STRUCT (0x6003, "Daehan Control"),
                        new INDEX_STRING_STRUCT (0x6004, "APM"),
                        new INDEX_STRING_STRUCT (0x6005, "ORANGE INST. UK"),
                        new INDEX_STRING_STRUCT (0x6006, "BARTEC"),
                        new INDEX_STRING_STRUCT (0x6007, "Detcon"),
                        new INDEX_STRING_STRUCT (0x6008, "MSA"),
                        new INDEX_STRING_STRUCT (0x6009, "METROVAL"),
                        new INDEX_STRING_STRUCT (0x600A, "Etalon Rus"),
                        new INDEX_STRING_STRUCT (0x600B, "JOGLER"),
                        new INDEX_STRING_STRUCT (0x600C, "KSB"),
                        new INDEX_STRING_STRUCT (0x600D, "Richter CT"),
                        new INDEX_STRING_STRUCT (0x600E, "NET SAFETY"),
                        new INDEX_STRING_STRUCT (0x600F, "SECanada"),
                        new INDEX_STRING_STRUCT (0x6010, "SUPCON"),
                        new INDEX_STRING_STRUCT (0x6011, "DKK - TOA"),
                        new INDEX_STRING_STRUCT (0x6012, "Dwyer Instruments"),
                        new INDEX_STRING_STRUCT (0x6013, "FineTek"),
                        new INDEX_STRING_STRUCT (0x6014, "TopWorx Inc."),
                        new INDEX_STRING_STRUCT (0x6019, "GaltaLor"),
                };




        /// <summary>
        /// Returns the name of the first entry whose code equals either argument, so a caller can
        /// pass both the short code and the extended code in one call. When the two codes point to
        /// different entries, the entry earlier in the table wins, not the argument order. For
        /// example, (38, 0x6000) returns "Rosemount" because 38 comes before 0x6000 in the table.
        /// Passing 0 for an unused argument never matches, since no entry has code 0.
        /// </summary>
        public String HARTManufacturerName (int nManufacturerID, int bHART7ManufacturerID)
        {
            // Walks the array from index 0 and stops at the first hit, so the cost grows with the
            // position of the match. For example, (1, 0) returns "Acromag" at the first entry,
            // while (0x6019, 0) reaches the last entry before returning "GaltaLor". Passing the
            // same value twice, as in (42, 42), behaves like passing it once and gives "Siemens".
            // Negative values, and codes in the skipped ranges such as 141 or 170, equal no entry
            // and end at the fallback text below.
            foreach (INDEX_STRING_STRUCT item in HartManufacturerTable)
            {
                // Either code matching is enough; the two codes are not checked against each
                // other.
                if ((nManufacturerID == item.nID)  || (bHART7ManufacturerID == item.nID))
                    return item.strName;
            }

            // This fixed text is returned when neither code is in the table. It does not include
            // the codes themselves, unlike the units lookup.
            return "Unknown Manufacturer ID";             
        }

        /// <summary>
        /// Exact, case-sensitive match on the name. For a name listed under several codes, this
        /// returns the code of the first entry, so "ABB Automation" gives 22, never 26. A null or
        /// misspelled name returns UNKNOWN_HART_ID.
        /// </summary>
        public int HARTManufacturerID (String nManufacturerName)
        {
            // The same first-match scan, keyed on the name instead of the code. Because names
            // repeat, a round trip from code to name and back can lose information:
            // HARTManufacturerName(26, 0) gives "ABB Automation", and passing that name here
            // returns 22, not 26. Going from name to code and back always gives the same name for
            // every name in the table, because codes are not repeated. Names that share a prefix
            // stay separate, so "Siemens" gives 42 and "Siemens Milltronics PI" gives 84.
            foreach (INDEX_STRING_STRUCT item in HartManufacturerTable)
            {
                // The string == operator compares content ordinally, with no trimming or case
                // folding. So " Rosemount" with a leading space, or "rosemount" in lower case,
                // misses and returns UNKNOWN_HART_ID. Punctuation must match too, as in
                // "Pepperal+Fuchs" or "Vortek Instruments, LLC".
                if (nManufacturerName == item.strName)
                    return item.nID;
            }

            // Reached only after every entry has been compared. If a caller passes this 0 straight
            // into HARTManufacturerName as (0, 0), neither argument matches and the result is
            // "Unknown Manufacturer ID", so an unknown name stays unknown across the round trip.
            return UNKNOWN_HART_ID;
        }


        /// <summary>
        /// Each device code packs two bytes: the manufacturer code in the high byte and the device
        /// type in the low byte. For example, 0x2601 means manufacturer 0x26 = 38 and device type
        /// 0x01, giving "3051". Because only one byte holds the manufacturer, this table can only
        /// hold manufacturers with codes 0-255. Names are not unique ("IPX" at 0x72E0 and 0x7FE0,
        /// "ST3000" at 0x1701 and 0x3602, "ph 1054" at 0x260A and 0x2E0A).
        /// </summary>
        private INDEX_STRING_STRUCT[] HartDeviceTable = new INDEX_STRING_STRUCT[]
                {
                new INDEX_STRING_STRUCT( 0x0304, "NEWTHERMOX" ),
                new INDEX_STRING_STRUCT( 0x0A01, "TRI20" ),
                new INDEX_STRING_STRUCT( 0x0A02, "38XXVA" ),
                new INDEX_STRING_STRUCT( 0x0A03, "99XX Oval" ),
                new INDEX_STRING_STRUCT( 0x0E01, "HT" ),
                new INDEX_STRING_STRUCT( 0x1103, "FMU860" ),
                new INDEX_STRING_STRUCT( 0x1104, "FMU861" ),
                new INDEX_STRING_STRUCT( 0x1105, "FMU862" ),
                new INDEX_STRING_STRUCT( 0x1106, "FMR130" ),
                new INDEX_STRING_STRUCT( 0x1107, "CERABS" ),
                new INDEX_STRING_STRUCT( 0x1108, "FEC12" ),
                new INDEX_STRING_STRUCT( 0x1109, "DELTBS" ),
                new INDEX_STRING_STRUCT( 0x110A, "FMU231" ),
                new INDEX_STRING_STRUCT( 0x110B, "DELTAPS" ),
                new INDEX_STRING_STRUCT( 0x110C, "FMR23X" ),
                new INDEX_STRING_STRUCT( 0x110D, "FMP200" ),
                new INDEX_STRING_STRUCT( 0x110E, "Cerabar M" ),
                new INDEX_STRING_STRUCT( 0x110F, "FMR2xx" ),
                new INDEX_STRING_STRUCT( 0x1110, "FMR53x" ),
                new INDEX_STRING_STRUCT( 0x1132, "PROMAG33" ),
                new INDEX_STRING_STRUCT( 0x1133, "PROWIRL70" ),
                new INDEX_STRING_STRUCT( 0x1134, "PROMASS63" ),
                new INDEX_STRING_STRUCT( 0x1135, "PROMAG39" ),
                new INDEX_STRING_STRUCT( 0x1136, "PROMAG35S" ),
                new INDEX_STRING_STRUCT( 0x1137, "PROWIRL77" ),
                new INDEX_STRING_STRUCT( 0x1139, "PROMASS60" ),
                new INDEX_STRING_STRUCT( 0x1140, "PROSON F" ),
                new INDEX_STRING_STRUCT( 0x1141, "PROMAG50" ),
                new INDEX_STRING_STRUCT( 0x1142, "PROMAG53" ),
                new INDEX_STRING_STRUCT( 0x1146, "PROMAG23" ),
                new INDEX_STRING_STRUCT( 0x1164, "AT70" ),
                new INDEX_STRING_STRUCT( 0x1178, "TMD832" ),
                new INDEX_STRING_STRUCT( 0x1179, "TMD833" ),
                new INDEX_STRING_STRUCT( 0x117C, "TMD842" ),
                new INDEX_STRING_STRUCT( 0x118C, "MyPro PH" ),
                new INDEX_STRING_STRUCT( 0x118D, "MyPro LFC" ),
                new INDEX_STRING_STRUCT( 0x118E, "MyPro LFI" ),
                new INDEX_STRING_STRUCT( 0x11B5, "NMT530" ),
                new INDEX_STRING_STRUCT( 0x11C8, "TMT182" ),
                new INDEX_STRING_STRUCT( 0x1207, "50XM2000" ),
                new INDEX_STRING_STRUCT( 0x1208, "50XE4000" ),
                new INDEX_STRING_STRUCT( 0x120E, "50VT1000" ),
                new INDEX_STRING_STRUCT( 0x120F, "50VM1000" ),
                new INDEX_STRING_STRUCT( 0x1219, "50XM1000" ),
                new INDEX_STRING_STRUCT( 0x121A, "50SM1000" ),
                new INDEX_STRING_STRUCT( 0x1242, "PTH" ),
                new INDEX_STRING_STRUCT( 0x1250, "TB82PH pH" ),
                new INDEX_STRING_STRUCT( 0x1251, "TB82PH ORP" ),
                new INDEX_STRING_STRUCT( 0x1252, "TB82PH pION" ),
                new INDEX_STRING_STRUCT( 0x1253, "TB82PH Iconc" ),
                new INDEX_STRING_STRUCT( 0x1254, "TB82EC COND" ),
                new INDEX_STRING_STRUCT( 0x1255, "TB82EC CONC" ),
                new INDEX_STRING_STRUCT( 0x1256, "TB82TE COND" ),
                new INDEX_STRING_STRUCT( 0x1257, "TB82TE CONC" ),
                new INDEX_STRING_STRUCT( 0x1258, "TB82TC COND" ),
                new INDEX_STRING_STRUCT( 0x1259, "TB82TC CONC" ),
                new INDEX_STRING_STRUCT( 0x1301, "DT" ),
                new INDEX_STRING_STRUCT( 0x1302, "DVC" ),
                new INDEX_STRING_STRUCT( 0x1429, "IMT25" ),
                new INDEX_STRING_STRUCT( 0x142E, "I/A PRESSURE" ),
                new INDEX_STRING_STRUCT( 0x1433, "ITVORTEX" ),
                new INDEX_STRING_STRUCT( 0x1501, "FCX" ),
                new INDEX_STRING_STRUCT( 0x1603, "TEU 471" ),
                new INDEX_STRING_STRUCT( 0x1604, "TEU 421" ),
                new INDEX_STRING_STRUCT( 0x1605, "TEU 211" ),
                new INDEX_STRING_STRUCT( 0x1606, "TS 11" ),
                new INDEX_STRING_STRUCT( 0x1608, "TH 02" ),
                new INDEX_STRING_STRUCT( 0x1640, "TZID" ),
                new INDEX_STRING_STRUCT( 0x1641, "TZIDC" ),
                new INDEX_STRING_STRUCT( 0x1685, "AS800" ),
                new INDEX_STRING_STRUCT( 0x1701, "ST3000" ),
                new INDEX_STRING_STRUCT( 0x1702, "STT25T" ),
                new INDEX_STRING_STRUCT( 0x1703, "HWFLOW" ),
                new INDEX_STRING_STRUCT( 0x1704, "STT25H" ),
                new INDEX_STRING_STRUCT( 0x1908, "level 4050" ),
                new INDEX_STRING_STRUCT( 0x1909, "density 3680" ),
                new INDEX_STRING_STRUCT( 0x190A, "4790" ),
                new INDEX_STRING_STRUCT( 0x190F, "steam quality 3280" ),
                new INDEX_STRING_STRUCT( 0x1A01, "KSX" ),
                new INDEX_STRING_STRUCT( 0x1A02, "600T" ),
                new INDEX_STRING_STRUCT( 0x1A08, "KST" ),
                new INDEX_STRING_STRUCT( 0x1A0A, "658T" ),
                new INDEX_STRING_STRUCT( 0x1A0C, "652/653S" ),
                new INDEX_STRING_STRUCT( 0x1A10, "VALUE" ),
                new INDEX_STRING_STRUCT( 0x1A18, "FLOW" ),
                new INDEX_STRING_STRUCT( 0x1A20, "LEVEL" ),
                new INDEX_STRING_STRUCT( 0x1F07, "RFT9712" ),
                new INDEX_STRING_STRUCT( 0x1F14, "RFT9720" ),
                new INDEX_STRING_STRUCT( 0x1F15, "RFT9739" ),
                new INDEX_STRING_STRUCT( 0x1F1E, "9701" ),
                new INDEX_STRING_STRUCT( 0x1F2A, "Series 2000" ),
                new INDEX_STRING_STRUCT( 0x2001, "TRZ" ),
                new INDEX_STRING_STRUCT( 0x2003, "THZ" ),
                new INDEX_STRING_STRUCT( 0x2101, "340 A" ),
                new INDEX_STRING_STRUCT( 0x2102, "340 B" ),
                new INDEX_STRING_STRUCT( 0x2103, "344" ),
                new INDEX_STRING_STRUCT( 0x2105, "341" ),
                new INDEX_STRING_STRUCT( 0x2106, "340 A2" ),
                new INDEX_STRING_STRUCT( 0x2108, "340 B2" ),
                new INDEX_STRING_STRUCT( 0x2109, "344 2" ),
                new INDEX_STRING_STRUCT( 0x210A, "340 S" ),
                new INDEX_STRING_STRUCT( 0x210B, "343" ),
                new INDEX_STRING_STRUCT( 0x210C, "760D Valvepac" ),
                new INDEX_STRING_STRUCT( 0x210D, "345" ),
                new INDEX_STRING_STRUCT( 0x2601, "3051" ),
                new INDEX_STRING_STRUCT( 0x2602, "3044" ),
                new INDEX_STRING_STRUCT( 0x2603, "1151s" ),
                new INDEX_STRING_STRUCT( 0x2604, "8712" ),
                new INDEX_STRING_STRUCT( 0x2605, "2001" ),
                new INDEX_STRING_STRUCT( 0x2606, "3051C" ),
                new INDEX_STRING_STRUCT( 0x2607, "9712" ),
                new INDEX_STRING_STRUCT( 0x2608, "4050" ),
                new INDEX_STRING_STRUCT( 0x2609, "3680" ),
                new INDEX_STRING_STRUCT( 0x260A, "ph 1054" ),
                new INDEX_STRING_STRUCT( 0x260B, "3001L" ),
                new INDEX_STRING_STRUCT( 0x260C, "8712H" ),
                new INDEX_STRING_STRUCT( 0x260D, "3044C" ),
                new INDEX_STRING_STRUCT( 0x260E, "3001c" ),
                new INDEX_STRING_STRUCT( 0x260F, "3051CLP" ),
                new INDEX_STRING_STRUCT( 0x2610, "8800" ),
                new INDEX_STRING_STRUCT( 0x2611, "3201" ),
                new INDEX_STRING_STRUCT( 0x2612, "1152s" ),
                new INDEX_STRING_STRUCT( 0x2613, "3202" ),
                new INDEX_STRING_STRUCT( 0x2614, "3001s" ),
                new INDEX_STRING_STRUCT( 0x2615, "3095FT" ),
                new INDEX_STRING_STRUCT( 0x2616, "3095MV" ),
                new INDEX_STRING_STRUCT( 0x2617, "544" ),
                new INDEX_STRING_STRUCT( 0x2618, "644" ),
                new INDEX_STRING_STRUCT( 0x2619, "3144" ),
                new INDEX_STRING_STRUCT( 0x261A, "3244" ),
                new INDEX_STRING_STRUCT( 0x261B, "3700" ),
                new INDEX_STRING_STRUCT( 0x261C, "3750" ),
                new INDEX_STRING_STRUCT( 0x261D, "TRILOOP" ),
                new INDEX_STRING_STRUCT( 0x261E, "3095C" ),
                new INDEX_STRING_STRUCT( 0x261F, "3095MM" ),
                new INDEX_STRING_STRUCT( 0x2620, "3701" ),
                new INDEX_STRING_STRUCT( 0x2621, "3300" ),
                new INDEX_STRING_STRUCT( 0x2622, "asu 3702" ),
                new INDEX_STRING_STRUCT( 0x2623, "2088s" ),
                new INDEX_STRING_STRUCT( 0x2624, "probar" ),
                new INDEX_STRING_STRUCT( 0x2625, "massprobar" ),
                new INDEX_STRING_STRUCT( 0x2626, "prov" ),
                new INDEX_STRING_STRUCT( 0x2627, "2090s" ),
                new INDEX_STRING_STRUCT( 0x2628, "probar UC" ),
                new INDEX_STRING_STRUCT( 0x2629, "2055D" ),
                new INDEX_STRING_STRUCT( 0x262A, "3095PV" ),
                new INDEX_STRING_STRUCT( 0x262D, "Sentry" ),
                new INDEX_STRING_STRUCT( 0x262F, "ProPlate UC" ),
                new INDEX_STRING_STRUCT( 0x267F, "HART Communicator" ),
                new INDEX_STRING_STRUCT( 0x2680, "Universal XMTR" ),
                new INDEX_STRING_STRUCT( 0x2700, "900 Densitometer" ),
                new INDEX_STRING_STRUCT( 0x2A01, "MICRO K" ),
                new INDEX_STRING_STRUCT( 0x2A02, "SITRANS L Level" ),
                new INDEX_STRING_STRUCT( 0x2A03, "SIPAN pH" ),
                new INDEX_STRING_STRUCT( 0x2A04, "SITRANS FUS" ),
                new INDEX_STRING_STRUCT( 0x2A05, "SIPAN LF" ),
                new INDEX_STRING_STRUCT( 0x2A06, "SIPAN O2" ),
                new INDEX_STRING_STRUCT( 0x2A07, "SITRANS LR" ),
                new INDEX_STRING_STRUCT( 0x2A0A, "SITRANS P HS" ),
                new INDEX_STRING_STRUCT( 0x2A0B, "SITRANS P DS" ),
                new INDEX_STRING_STRUCT( 0x2A0C, "SITRANS P ES" ),
                new INDEX_STRING_STRUCT( 0x2A0D, "SITRANS P MS" ),
                new INDEX_STRING_STRUCT( 0x2A0F, "SITRANS T 2K" ),
                new INDEX_STRING_STRUCT( 0x2A10, "SITRANS TW" ),
                new INDEX_STRING_STRUCT( 0x2A12, "SITRANS TK H" ),
                new INDEX_STRING_STRUCT( 0x2A13, "SITRANS TH300" ),
                new INDEX_STRING_STRUCT( 0x2A15, "SIPART PS2" ),
                new INDEX_STRING_STRUCT( 0x2A16, "SITRANS FM" ),
                new INDEX_STRING_STRUCT( 0x2A17, "SITRANS VFA" ),
                new INDEX_STRING_STRUCT( 0x2A18, "SITRANS FM MAGFLO" ),
                new INDEX_STRING_STRUCT( 0x2A19, "SITRANS FC MASSFLO" ),
                new INDEX_STRING_STRUCT( 0x2A1A, "SITRANS FM IT2 / TM2" ),
                new INDEX_STRING_STRUCT( 0x2A1D, "SITRANS P300" ),
                new INDEX_STRING_STRUCT( 0x2A1F, "SITRANS TR300" ),
                new INDEX_STRING_STRUCT( 0x2C02, "AP3100" ),
                new INDEX_STRING_STRUCT( 0x2C03, "AP3110" ),
                new INDEX_STRING_STRUCT( 0x2C04, "AP3120" ),
                new INDEX_STRING_STRUCT( 0x2C05, "AP3140" ),
                new INDEX_STRING_STRUCT( 0x2C06, "AP3150" ),
                new INDEX_STRING_STRUCT( 0x2C07, "AP3170" ),
                new INDEX_STRING_STRUCT( 0x2C08, "AP3180" ),
                new INDEX_STRING_STRUCT( 0x2C09, "AP3190" ),
                new INDEX_STRING_STRUCT( 0x2C0A, "LF220" ),
                new INDEX_STRING_STRUCT( 0x2E06, "ph 1181" ),
                new INDEX_STRING_STRUCT( 0x2E07, "conductivity 1181" ),
                new INDEX_STRING_STRUCT( 0x2E0A, "ph 1054" ),
                new INDEX_STRING_STRUCT( 0x2E0B, "conductivity 1054" ),
                new INDEX_STRING_STRUCT( 0x2E0C, "Oxymitter 4000" ),
                new INDEX_STRING_STRUCT( 0x2E0D, "WC 3000" ),
                new INDEX_STRING_STRUCT( 0x2E0E, "3081FG" ),
                new INDEX_STRING_STRUCT( 0x2E0F, "OPM-2000R" ),
                new INDEX_STRING_STRUCT( 0x2E10, "OCX-4000" ),
                new INDEX_STRING_STRUCT( 0x2E14, "3081-81pH" ),
                new INDEX_STRING_STRUCT( 0x2E15, "3081-81C" ),
                new INDEX_STRING_STRUCT( 0x2E16, "3081-81con" ),
                new INDEX_STRING_STRUCT( 0x2E17, "3081-81T" ),
                new INDEX_STRING_STRUCT( 0x2E50, "54pH/ORP" ),
                new INDEX_STRING_STRUCT( 0x2E51, "54eC" ),
                new INDEX_STRING_STRUCT( 0x2E52, "52epH/ORP" ),
                new INDEX_STRING_STRUCT( 0x2E53, "54eA" ),
                new INDEX_STRING_STRUCT( 0x2F01, "PSMART" ),
                new INDEX_STRING_STRUCT( 0x2F3C, "SMARTPULP" ),
                new INDEX_STRING_STRUCT( 0x2F3E, "MCAi" ),
                new INDEX_STRING_STRUCT( 0x3001, "Logix 12xx" ),
                new INDEX_STRING_STRUCT( 0x3002, "Kammer C2100" ),
                new INDEX_STRING_STRUCT( 0x3003, "Logix 500" ),
                new INDEX_STRING_STRUCT( 0x3201, "970" ),
                new INDEX_STRING_STRUCT( 0x322E, "I/A Pressure" ),
                new INDEX_STRING_STRUCT( 0x3601, "YHWFLOW" ),
                new INDEX_STRING_STRUCT( 0x3602, "ST3000" ),
                new INDEX_STRING_STRUCT( 0x3604, "Thermonex ATT" ),
                new INDEX_STRING_STRUCT( 0x3605, "PTG" ),
                new INDEX_STRING_STRUCT( 0x3701, "YEWFLO" ),
                new INDEX_STRING_STRUCT( 0x3702, "YT200" ),
                new INDEX_STRING_STRUCT( 0x3703, "UNICOM" ),
                new INDEX_STRING_STRUCT( 0x3704, "EJA" ),
                new INDEX_STRING_STRUCT( 0x3705, "ADMAG AE" ),
                new INDEX_STRING_STRUCT( 0x3706, "AM11" ),
                new INDEX_STRING_STRUCT( 0x3708, "ADMAG SE" ),
                new INDEX_STRING_STRUCT( 0x3709, "YTA" ),
                new INDEX_STRING_STRUCT( 0x370A, "YTA70E" ),
                new INDEX_STRING_STRUCT( 0x370B, "DYF" ),
                new INDEX_STRING_STRUCT( 0x370C, "ZR202" ),
                new INDEX_STRING_STRUCT( 0x370D, "ZR402" ),
                new INDEX_STRING_STRUCT( 0x3715, "PH202" ),
                new INDEX_STRING_STRUCT( 0x3716, "SC202" ),
                new INDEX_STRING_STRUCT( 0x3740, "ROTAMASS" ),
                new INDEX_STRING_STRUCT( 0x3AD3, "8320" ),
                new INDEX_STRING_STRUCT( 0x3AD4, "SX5100" ),
                new INDEX_STRING_STRUCT( 0x3B13, "4301" ),
                new INDEX_STRING_STRUCT( 0x3B14, "3301" ),
                new INDEX_STRING_STRUCT( 0x3B15, "MSP 100" ),
                new INDEX_STRING_STRUCT( 0x3B29, "MLT 100" ),
                new INDEX_STRING_STRUCT( 0x3C01, "HPort" ),
                new INDEX_STRING_STRUCT( 0x3D01, "L4610" ),
                new INDEX_STRING_STRUCT( 0x3E01, "LD301" ),
                new INDEX_STRING_STRUCT( 0x3E02, "TT301" ),
                new INDEX_STRING_STRUCT( 0x3F01, "TSV175" ),
                new INDEX_STRING_STRUCT( 0x3F02, "DMU 130" ),
                new INDEX_STRING_STRUCT( 0x3F03, "TI/RTT20" ),
                new INDEX_STRING_STRUCT( 0x3F04, "SRD991" ),
                new INDEX_STRING_STRUCT( 0x3F05, "DMU 140" ),
                new INDEX_STRING_STRUCT( 0x4015, "MTL4841" ),
                new INDEX_STRING_STRUCT( 0x4022, "8512" ),
                new INDEX_STRING_STRUCT( 0x42F9, "3780" ),
                new INDEX_STRING_STRUCT( 0x43EE, "FM6XX" ),
                new INDEX_STRING_STRUCT( 0x45EC, "BM102" ),
                new INDEX_STRING_STRUCT( 0x45ED, "VFM31" ),
                new INDEX_STRING_STRUCT( 0x45F2, "ESKII" ),
                new INDEX_STRING_STRUCT( 0x45F3, "IFC110" ),
                new INDEX_STRING_STRUCT( 0x45F4, "IFC090" ),
                new INDEX_STRING_STRUCT( 0x45F5, "UFC500" ),
                new INDEX_STRING_STRUCT( 0x45F6, "IFC010" ),
                new INDEX_STRING_STRUCT( 0x45F7, "MFC08x" ),
                new INDEX_STRING_STRUCT( 0x45F8, "IFC080" ),
                new INDEX_STRING_STRUCT( 0x45F9, "BM70" ),
                new INDEX_STRING_STRUCT( 0x4901, "HPSM" ),
                new INDEX_STRING_STRUCT( 0x4D01, "ICOT" ),
                new INDEX_STRING_STRUCT( 0x4D02, "SmartCal" ),
                new INDEX_STRING_STRUCT( 0x4E02, "UNIVERSAL III" ),
                new INDEX_STRING_STRUCT( 0x4FEF, "TankRadarPro" ),
                new INDEX_STRING_STRUCT( 0x5067, "SPM100 Level" ),
                new INDEX_STRING_STRUCT( 0x5072, "AT100/200 Lvl Vol LCD" ),
                new INDEX_STRING_STRUCT( 0x5073, "AT100/200 2Lvl Vol LCD" ),
                new INDEX_STRING_STRUCT( 0x5076, "AT100/200 Lvl Temp Vol LCD" ),
                new INDEX_STRING_STRUCT( 0x5077, "AT100/200 2Lvl Temp Vol LCD" ),
                new INDEX_STRING_STRUCT( 0x5078, "AT100/200 Lvl" ),
                new INDEX_STRING_STRUCT( 0x507A, "AT100/200 Lvl LCD" ),
                new INDEX_STRING_STRUCT( 0x507B, "AT100/200 2Lvl LCD" ),
                new INDEX_STRING_STRUCT( 0x507E, "AT100/200 Lvl Temp LCD" ),
                new INDEX_STRING_STRUCT( 0x507F, "AT100/200 2Lvl Temp LCD" ),
                new INDEX_STRING_STRUCT( 0x5098, "MT2000 Microwave Level" ),
                new INDEX_STRING_STRUCT( 0x50CB, "SPM200 Level" ),
                new INDEX_STRING_STRUCT( 0x52ED, "POLYTRON2 IR" ),
                new INDEX_STRING_STRUCT( 0x52F7, "POLYTRON2" ),
                new INDEX_STRING_STRUCT( 0x54F9, "MST9500" ),
                new INDEX_STRING_STRUCT( 0x56EB, "Model 705 2.x" ),
                new INDEX_STRING_STRUCT( 0x56EC, "Model 708" ),
                new INDEX_STRING_STRUCT( 0x56ED, "Model 805" ),
                new INDEX_STRING_STRUCT( 0x56EE, "Model 705" ),
                new INDEX_STRING_STRUCT( 0x56EF, "SMARTEZ" ),
                new INDEX_STRING_STRUCT( 0x57EE, "ND800 PT" ),
                new INDEX_STRING_STRUCT( 0x57EF, "ND800" ),
                new INDEX_STRING_STRUCT( 0x58C8, "86x PROBE" ),
                new INDEX_STRING_STRUCT( 0x5AC8, "ANDRSN1" ),
                new INDEX_STRING_STRUCT( 0x5BEF, "MESO" ),
                new INDEX_STRING_STRUCT( 0x5CC8, "Excalibur 7000" ),
                new INDEX_STRING_STRUCT( 0x5D01, "KFD2" ),
                new INDEX_STRING_STRUCT( 0x5DEF, "KFD2-HMM-16" ),
                new INDEX_STRING_STRUCT( 0x5EEF, "AI1500" ),
                new INDEX_STRING_STRUCT( 0x60EE, "FLEXBAR HRT" ),
                new INDEX_STRING_STRUCT( 0x60EF, "FLEXTOP HRT" ),
                new INDEX_STRING_STRUCT( 0x61E8, "2211 CondI" ),
                new INDEX_STRING_STRUCT( 0x61EA, "2211 Cond" ),
                new INDEX_STRING_STRUCT( 0x61EB, "2211PH" ),
                new INDEX_STRING_STRUCT( 0x6564, "HDLT" ),
                new INDEX_STRING_STRUCT( 0x65C8, "SVI" ),
                new INDEX_STRING_STRUCT( 0x66EF, "CLS 4-20" ),
                new INDEX_STRING_STRUCT( 0x67E0, "DSTH/LSTH" ),
                new INDEX_STRING_STRUCT( 0x67E1, "DSTH/LSTH Comp" ),
                new INDEX_STRING_STRUCT( 0x6801, "ESR-D" ),
                new INDEX_STRING_STRUCT( 0x6BEE, "UniTrans" ),
                new INDEX_STRING_STRUCT( 0x6BEF, "T32" ),
                new INDEX_STRING_STRUCT( 0x6CEB, "UMC2" ),
                new INDEX_STRING_STRUCT( 0x6CEC, "ES" ),
                new INDEX_STRING_STRUCT( 0x6CED, "VTX" ),
                new INDEX_STRING_STRUCT( 0x6CEF, "UST 1" ),
                new INDEX_STRING_STRUCT( 0x6DEE, "Pretrans 6335" ),
                new INDEX_STRING_STRUCT( 0x6DEF, "Pretop 5335" ),
                new INDEX_STRING_STRUCT( 0x71EE, "MT115" ),
                new INDEX_STRING_STRUCT( 0x72DF, "IPXII" ),
                new INDEX_STRING_STRUCT( 0x72E0, "IPX" ),
                new INDEX_STRING_STRUCT( 0x74EF, "DMC R-1A" ),
                new INDEX_STRING_STRUCT( 0x78EF, "8630" ),
                new INDEX_STRING_STRUCT( 0x7CEE, "M33-53P" ),
                new INDEX_STRING_STRUCT( 0x7CEF, "M33-53C" ),
                new INDEX_STRING_STRUCT( 0x7EE0, "SMT-EL" ),
                new INDEX_STRING_STRUCT( 0x7F3C, "PASCAL CI" ),
                new INDEX_STRING_STRUCT( 0x7FE0, "IPX" ),
                new INDEX_STRING_STRUCT( 0x817F, "Intermag-Transmag" ),
                new INDEX_STRING_STRUCT( 0x83EF, "F793-E701" ),
                new INDEX_STRING_STRUCT( 0x84EF, "SEM 300" ),
                new INDEX_STRING_STRUCT( 0x857F, "HK TT01" ),
                new INDEX_STRING_STRUCT( 0x8701, "Innova-Mass" ),
                new INDEX_STRING_STRUCT( 0x89EF, "T798" ),
                new INDEX_STRING_STRUCT( 0x8C88, "LTM-100" ),
                new INDEX_STRING_STRUCT( 0x8D01, "S95 HRT" ),
                new INDEX_STRING_STRUCT( 0x907D, "NDMi" ),
                new INDEX_STRING_STRUCT( 0x907E, "Accu-Wave" ),
                new INDEX_STRING_STRUCT( 0x907F, "NCMi" ),
                new INDEX_STRING_STRUCT( 0x91EF, "Positioner" ),
                new INDEX_STRING_STRUCT( 0x937C, "WT2000" ),
                new INDEX_STRING_STRUCT( 0x9A7F, "P Series" ),
                new INDEX_STRING_STRUCT( 0x9BD3, "D3" ),
                new INDEX_STRING_STRUCT( 0x9C01, "KMU-HLI" ),
                new INDEX_STRING_STRUCT( 0x9E04, "9148" ),
                new INDEX_STRING_STRUCT( 0x9E05, "9440" ),
                new INDEX_STRING_STRUCT( 0xE0AC, "VIATOR WA" ),
                new INDEX_STRING_STRUCT( 0xEFEF, "xmtr Simulator" ),
                new INDEX_STRING_STRUCT( 0xF982, "Generic" ),
                };




        /// <summary>
        /// Matches the two arguments against the unpacked halves of each packed code. The
        /// manufacturer half is always in the range 0-255, so a manufacturer code above 255 (such
        /// as 0x6000) never matches and gets the fallback text. A device type above 255 never
        /// matches either. For example, (0x26, 0x01) finds 0x2601, "3051".
        /// </summary>
        public String HARTDeviceName(int nManufacturerID, int nDeviceID)
        {
            // The arguments are manufacturer first and device type second, and swapping them
            // changes the result. Trace for (0x26, 0x01): entry 0x2601 has low byte 0x01 and high
            // byte 0x26, both match, and "3051" is returned. Swapped as (0x01, 0x26), the pair
            // would need an entry 0x0126; none exists, so the scan ends at the fallback. Each
            // entry's two bytes make up its whole code and no two entries share a code, so at most
            // one entry can match a given pair.
            foreach (INDEX_STRING_STRUCT item in HartDeviceTable)
            {
                // The mask keeps the low byte as the device type. The shift followed by the mask
                // takes bits 8-15 as the manufacturer and ignores any higher bits. Entries above
                // 0xFFFF would therefore be matched on these two bytes only.
                if (nDeviceID == (item.nID & 0xFF) && nManufacturerID == ((item.nID >> 8) & 0xFF))
                    return item.strName;
            }

            // This fixed text is returned for any pair not in the table, including a known
            // manufacturer with an unknown device type.
            return "Unknown Device ID";        
        }

        /// <summary>
        /// Returns the packed 16-bit code, not the device type alone. A caller needs (id &gt;&gt;
        /// 8) &amp; 0xFF for the manufacturer and id &amp; 0xFF for the device type. For example,
        /// "3051" gives 0x2601. For a repeated name, the first entry wins, so "IPX" gives 0x72E0
        /// and "ST3000" gives 0x1701. An unknown name gives 0, and 0 splits into manufacturer 0 and
        /// device 0, which match no entry.
        /// </summary>
        public int HARTDeviceID(String nDeviceName)
        {
            // Name scan over the device table that returns the whole packed code. Repeated names
            // resolve by table position. "ph 1054" is listed at 0x260A and at 0x2E0A; this returns
            // 0x260A, whose high byte is 38, so the entry under manufacturer 46 cannot be reached
            // by name. The result can be fed back in: "3051" gives 0x2601 = 9729, and 9729 >> 8 =
            // 38 with 9729 & 0xFF = 1, so HARTDeviceName(38, 1) returns "3051" again.
            foreach (INDEX_STRING_STRUCT item in HartDeviceTable)
            {
                // Case matters here, as in the other reverse lookups. "I/A PRESSURE" returns
                // 0x142E and "I/A Pressure" returns 0x322E, entries under two different
                // manufacturer bytes. Names are also matched whole, so "3051" does not match
                // "3051C" or "3051CLP".
                if (nDeviceName == item.strName)
                    return item.nID;
            }

            // Reached only after the whole table has been compared. Callers that unpack the result
            // should compare it with UNKNOWN_HART_ID first, because the unpacked pair (0, 0) looks
            // like ordinary numbers rather than a failure flag.
            return UNKNOWN_HART_ID;
        }

        /// <summary>
        /// Unit codes, each fitting in one byte. Codes 0x9C-0x9F, 0xB4-0xB8 and others are absent
        /// and fall through to the fallback text. "%LEL" appears at both 0xA1 and 0xB9.
        /// </summary>
        private INDEX_STRING_STRUCT[] HartUnitsTable = new INDEX_STRING_STRUCT[]
                {
                    new INDEX_STRING_STRUCT (0x01, "in H2O"),
                    new INDEX_STRING_STRUCT (0x02, "in Hg"),
                    new INDEX_STRING_STRUCT (0x03, "ft H2O"),
                    new INDEX_STRING_STRUCT (0x04, "mm H2O"),
                    new INDEX_STRING_STRUCT (0x05, "mm Hg"),
                    new INDEX_STRING_STRUCT (0x06, "psi"),
                    new INDEX_STRING_STRUCT (0x07, "bar"),
                    new INDEX_STRING_STRUCT (0x08, "mbar"),
                    new INDEX_STRING_STRUCT (0x09, "g/cm2"),
                    new INDEX_STRING_STRUCT (0x0A, "kg/cm2"),
                    new INDEX_STRING_STRUCT (0x0B, "Pa"),
                    new INDEX_STRING_STRUCT (0x0C, "kPa"),
                    new INDEX_STRING_STRUCT (0x0D, "torr"),
                    new INDEX_STRING_STRUCT (0x0E, "atm"),
                    new INDEX_STRING_STRUCT (0x0F, "cubic ft/min"),
                    new INDEX_STRING_STRUCT (0x10, "gal/min"),
                    new INDEX_STRING_STRUCT (0x11, "liters/min"),
                    new INDEX_STRING_STRUCT (0x12, "imperial gal/min"),
                    new INDEX_STRING_STRUCT (0x13, "cubic m/hr"),
                    new INDEX_STRING_STRUCT (0x14, "ft/sec"),
                    new INDEX_STRING_STRUCT (0x15, "meter/sec"),
                    new INDEX_STRING_STRUCT (0x16, "gal/sed"),
                    new INDEX_STRING_STRUCT (0x17, "million gal/day"),
                    new INDEX_STRING_STRUCT (0x18, "liters/sec"),
                    new INDEX_STRING_STRUCT (0x19, "million liters/day"),
                    new INDEX_STRING_STRUCT (0x1A, "cubic ft/sec"),
                    new INDEX_STRING_STRUCT (0x1B, "cubic ft/day"),
                    new INDEX_STRING_STRUCT (0x1C, "cubic m/sec"),
                    new INDEX_STRING_STRUCT (0x1D, "cubic m/day"),
                    new INDEX_STRING_STRUCT (0x1E, "imperial gal/hr"),
                    new INDEX_STRING_STRUCT (0x1F, "imperial gal/day"),
                    new INDEX_STRING_STRUCT (0x20, "deg C"),
                    new INDEX_STRING_STRUCT (0x21, "deg F"),
                    new INDEX_STRING_STRUCT (0x22, "deg R"),
                    new INDEX_STRING_STRUCT (0x23, "deg Kelvin"),
                    new INDEX_STRING_STRUCT (0x24, "mV"),
                    new INDEX_STRING_STRUCT (0x25, "Ohm"),
                    new INDEX_STRING_STRUCT (0x26, "Hz"),
                    new INDEX_STRING_STRUCT (0x27, "mA"),
                    new INDEX_STRING_STRUCT (0x28, "gal"),
                    new INDEX_STRING_STRUCT (0x29, "liter"),
                    new INDEX_STRING_STRUCT (0x2A, "imperial gal"),
                    new INDEX_STRING_STRUCT (0x2B, "m3"),
                    new INDEX_STRING_STRUCT (0x2C, "ft"),
                    new INDEX_STRING_STRUCT (0x2D, "meter"),
                    new INDEX_STRING_STRUCT (0x2E, "bbl"),
                    new INDEX_STRING_STRUCT (0x2F, "in"),
                    new INDEX_STRING_STRUCT (0x30, "cm"),
                    new INDEX_STRING_STRUCT (0x31, "mm"),
                    new INDEX_STRING_STRUCT (0x32, "min"),
                    new INDEX_STRING_STRUCT (0x33, "sec"),
                    new INDEX_STRING_STRUCT (0x34, "hr"),
                    new INDEX_STRING_STRUCT (0x35, "day"),
                    new INDEX_STRING_STRUCT (0x36, "cstoke"),
                    new INDEX_STRING_STRUCT (0x37, "cpoise"),
                    new INDEX_STRING_STRUCT (0x38, "uMho"),
                    new INDEX_STRING_STRUCT (0x39, "%"),
                    new INDEX_STRING_STRUCT (0x3A, "V"),
                    new INDEX_STRING_STRUCT (0x3B, "pH"),
                    new INDEX_STRING_STRUCT (0x3C, "gram"),
                    new INDEX_STRING_STRUCT (0x3D, "kg"),
                    new INDEX_STRING_STRUCT (0x3E, "metric tons"),
                    new INDEX_STRING_STRUCT (0x3F, "lb"),
                    new INDEX_STRING_STRUCT (0x40, "short tons"),
                    new INDEX_STRING_STRUCT (0x41, "long tons"),
                    new INDEX_STRING_STRUCT (0x42, "mSiemen/cm"),
                    new INDEX_STRING_STRUCT (0x43, "uSiemen/cm"),
                    new INDEX_STRING_STRUCT (0x44, "Newton"),
                    new INDEX_STRING_STRUCT (0x45, "Newton meter"),
                    new INDEX_STRING_STRUCT (0x46, "g/sec"),
                    new INDEX_STRING_STRUCT (0x47, "g/min"),
                    new INDEX_STRING_STRUCT (0x48, "g/hr"),
                    new INDEX_STRING_STRUCT (0x49, "kg/sec"),
                    new INDEX_STRING_STRUCT (0x4A, "kg/min"),
                    new INDEX_STRING_STRUCT (0x4B, "kg/hr"),
                    new INDEX_STRING_STRUCT (0x4C, "kg/day"),
                    new INDEX_STRING_STRUCT (0x4D, "metric tons/min"),
                    new INDEX_STRING_STRUCT (0x4E, "metric tons/hr"),
                    new INDEX_STRING_STRUCT (0x4F, "metric tons/day"),
                    new INDEX_STRING_STRUCT (0x50, "lb/sec"),
                    new INDEX_STRING_STRUCT (0x51, "lb/min"),
                    new INDEX_STRING_STRUCT (0x52, "lb/hr"),
                    new INDEX_STRING_STRUCT (0x53, "lb/day"),
                    new INDEX_STRING_STRUCT (0x54, "short ton/min"),
                    new INDEX_STRING_STRUCT (0x55, "short ton/hr"),
                    new INDEX_STRING_STRUCT (0x56, "short ton/day"),
                    new INDEX_STRING_STRUCT (0x57, "long ton/hr"),
                    new INDEX_STRING_STRUCT (0x58, "long ton/day"),
                    new INDEX_STRING_STRUCT (0x59, "daTherm"),
                    new INDEX_STRING_STRUCT (0x5A, "SGU"),
                    new INDEX_STRING_STRUCT (0x5B, "g/cm3"),
                    new INDEX_STRING_STRUCT (0x5C, "kg/m3"),
                    new INDEX_STRING_STRUCT (0x5D, "lb/gal"),
                    new INDEX_STRING_STRUCT (0x5E, "lb/ft3"),
                    new INDEX_STRING_STRUCT (0x5F, "g/ml"),
                    new INDEX_STRING_STRUCT (0x60, "kg/liter"),
                    new INDEX_STRING_STRUCT (0x61, "g/liter"),
                    new INDEX_STRING_STRUCT (0x62, "lb/in3"),
                    new INDEX_STRING_STRUCT (0x63, "short tons/yd3"),
                    new INDEX_STRING_STRUCT (0x64, "degTwad"),
                    new INDEX_STRING_STRUCT (0x65, "degBrix"),
                    new INDEX_STRING_STRUCT (0x66, "degBaum hv"),
                    new INDEX_STRING_STRUCT (0x67, "degBaum lt"),
                    new INDEX_STRING_STRUCT (0x68, "degAPI"),
                    new INDEX_STRING_STRUCT (0x69, "% sol-wt"),
                    new INDEX_STRING_STRUCT (0x6A, "% sol-vol"),
                    new INDEX_STRING_STRUCT (0x6B, "degBall"),
                    new INDEX_STRING_STRUCT (0x6C, "proof/vol"),
                    new INDEX_STRING_STRUCT (0x6D, "proof/mass"),
                    new INDEX_STRING_STRUCT (0x6E, "bush"),
                    new INDEX_STRING_STRUCT (0x6F, "cubic yd"),
                    new INDEX_STRING_STRUCT (0x70, "cubic ft"),
                    new INDEX_STRING_STRUCT (0x71, "cubic in"),
                    new INDEX_STRING_STRUCT (0x72, "in/sec"),
                    new INDEX_STRING_STRUCT (0x73, "in/min"),
                    new INDEX_STRING_STRUCT (0x74, "ft/min"),
                    new INDEX_STRING_STRUCT (0x75, "deg/sec"),
                    new INDEX_STRING_STRUCT (0x76, "rev/sec"),
                    new INDEX_STRING_STRUCT (0x77, "rpm"),
                    new INDEX_STRING_STRUCT (0x78, "m/hr"),
                    new INDEX_STRING_STRUCT (0x79, "normal m3/hr"),
                    new INDEX_STRING_STRUCT (0x7A, "normal liter/hr"),
                    new INDEX_STRING_STRUCT (0x7B, "SCFM"),
                    new INDEX_STRING_STRUCT (0x7C, "barrels(liq)"),
                    new INDEX_STRING_STRUCT (0x7D, "ounces"),
                    new INDEX_STRING_STRUCT (0x7E, "ft-lbf"),
                    new INDEX_STRING_STRUCT (0x7F, "kW"),
                    new INDEX_STRING_STRUCT (0x80, "kWh"),
                    new INDEX_STRING_STRUCT (0x81, "hp"),
                    new INDEX_STRING_STRUCT (0x82, "ft3/hr"),
                    new INDEX_STRING_STRUCT (0x83, "m3/min"),
                    new INDEX_STRING_STRUCT (0x84, "bbl/sec"),
                    new INDEX_STRING_STRUCT (0x85, "bbl/min"),
                    new INDEX_STRING_STRUCT (0x86, "bbl/hr"),
                    new INDEX_STRING_STRUCT (0x87, "bbl/day"),
                    new INDEX_STRING_STRUCT (0x88, "gal/hr"),
                    new INDEX_STRING_STRUCT (0x89, "imperial gal/sec"),
                    new INDEX_STRING_STRUCT (0x8A, "liter/hr"),
                    new INDEX_STRING_STRUCT (0x8B, "ppm"),
                    new INDEX_STRING_STRUCT (0x8C, "MCal/hr"),
                    new INDEX_STRING_STRUCT (0x8D, "MJoule/hr"),
                    new INDEX_STRING_STRUCT (0x8E, "Btu/hr"),
                    new INDEX_STRING_STRUCT (0x8F, "deg"),
                    new INDEX_STRING_STRUCT (0x90, "rad"),
                    new INDEX_STRING_STRUCT (0x91, "in H2O @60F"),
                    new INDEX_STRING_STRUCT (0x92, "ug/l"),
                    new INDEX_STRING_STRUCT (0x93, "ug/m3"),
                    new INDEX_STRING_STRUCT (0x94, "%Cs"),
                    new INDEX_STRING_STRUCT (0x95, "vol%"),
                    new INDEX_STRING_STRUCT (0x96, "% Stm Qual"),
                    new INDEX_STRING_STRUCT (0x97, "ft in 16ths"),
                    new INDEX_STRING_STRUCT (0x98, "ft3/lb"),
                    new INDEX_STRING_STRUCT (0x99, "pF"),
                    new INDEX_STRING_STRUCT (0x9A, "ml/liter"),
                    new INDEX_STRING_STRUCT (0x9B, "ul/liter"),
                    new INDEX_STRING_STRUCT (0xA0, "%Plato"),
                    new INDEX_STRING_STRUCT (0xA1, "%LEL"),
                    new INDEX_STRING_STRUCT (0xA2, "MCal"),
                    new INDEX_STRING_STRUCT (0xA3, "kOhm"),
                    new INDEX_STRING_STRUCT (0xA4, "MJoules"),
                    new INDEX_STRING_STRUCT (0xA5, "Btu"),
                    new INDEX_STRING_STRUCT (0xA6, "normal m3"),
                    new INDEX_STRING_STRUCT (0xA7, "normal liter"),
                    new INDEX_STRING_STRUCT (0xA8, "std ft3"),
                    new INDEX_STRING_STRUCT (0xA9, "ppb"),
                    new INDEX_STRING_STRUCT (0xAA, "cm H2O 4C"),
                    new INDEX_STRING_STRUCT (0xAB, "m H2O 4C"),
                    new INDEX_STRING_STRUCT (0xAC, "cm Hg 0C"),
                    new INDEX_STRING_STRUCT (0xAD, "psf"),
                    new INDEX_STRING_STRUCT (0xAE, "hPa"),
                    new INDEX_STRING_STRUCT (0xAF, "psia"),
                    new INDEX_STRING_STRUCT (0xB0, "kg/SqMeter"),
                    new INDEX_STRING_STRUCT (0xB1, "Ft H2O 4C"),
                    new INDEX_STRING_STRUCT (0xB2, "Ft H2O 60F"),
                    new INDEX_STRING_STRUCT (0xB3, "m Hg 0C"),
                    new INDEX_STRING_STRUCT (0xB9, "%LEL"),
                    new INDEX_STRING_STRUCT (0xEB, "gal/day"),
                    new INDEX_STRING_STRUCT (0xEC, "hLiter"),
                    new INDEX_STRING_STRUCT (0xED, "MPa"),
                    new INDEX_STRING_STRUCT (0xEE, "in H2O @4C"),
                    new INDEX_STRING_STRUCT (0xEF, "mmH2O 4DegC"),
                    new INDEX_STRING_STRUCT (0xFA, "not used"),
                    new INDEX_STRING_STRUCT (0xFB, "none"),
                    new INDEX_STRING_STRUCT (0xFC, "unknown"),
                    new INDEX_STRING_STRUCT (0xFD, "special")
                };



        /// <summary>
        /// Looks up the name for a unit code by exact match. Unlike the other lookups, the fallback
        /// text includes the code as a decimal number. For example, 0x9C gives "Unknown ID = 156",
        /// so the display still shows which code arrived.
        /// </summary>
        public String HARTUnitsName(int nUnitsID)
        {
            // Compares the argument whole, without the byte masking that HARTDeviceName uses. A
            // value above 255 is therefore not reduced to its low byte: 0x107 (263) does not match
            // "bar" at 0x07 and produces the fallback text instead. Trace for 0x07: the scan
            // passes six entries and returns "bar" at the seventh. The last entry, 0xFD "special",
            // is found only after every other entry has been compared.
            foreach (INDEX_STRING_STRUCT item in HartUnitsTable)
            {
                // Codes that fall between entries, such as 0x00, 0xBA or 0xFE, match nothing, and
                // neither do negative values; each of these reaches the fallback text.
                if (nUnitsID == item.nID)
                    return item.strName;
            }

            // The decimal text comes from int.ToString(), so 0xFE appears as "Unknown ID = 254".
            // The result is not a name in the table, so passing it to HARTUnitsID returns
            // UNKNOWN_HART_ID rather than the original number.
            return "Unknown ID = " + nUnitsID.ToString();
        }

        /// <summary>
        /// Exact, case-sensitive name match, so "psi" matches but "PSI" does not. "%LEL" returns
        /// 0xA1 because that entry comes before 0xB9. An unknown or null name returns
        /// UNKNOWN_HART_ID (0), which is not a code in this table.
        /// </summary>
        public int HARTUnitsID(String nUnitsName)
        {
            // First-match scan by name. HARTUnitsID(HARTUnitsName(code)) gives back the same code
            // for every entry except 0xB9, which comes back as 0xA1 because both entries carry
            // "%LEL". For example, "kg/hr" returns 0x4B (75) after the scan passes the earlier
            // entries.
            foreach (INDEX_STRING_STRUCT item in HartUnitsTable)
            {
                // Uses the same ordinal, case-sensitive comparison as the other reverse lookups,
                // and spacing counts too. So "mm H2O" (0x04) and "mmH2O 4DegC" (0xEF) are separate
                // names, and "mmH2O" alone matches neither.
                if (nUnitsName == item.strName)
                    return item.nID;
            }

            // Reached only after every entry has been compared. Passing this result to
            // HARTUnitsName gives "Unknown ID = 0", so the miss can still be seen on the display.
            return UNKNOWN_HART_ID;
        }




    }



}
