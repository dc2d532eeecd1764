/*
 * Parses a material qualification string made of ';'-separated entries. Each entry starts with V,
 * W, C or A and has three '#'-separated fields. This instance itself stands for the first entry,
 * and each further entry becomes a separate instance; all of them are kept in
 * multipleQualifications. The flag properties read letters from the first field, Qualifier and
 * Discriminator read the second and third, and ToStockTypes maps every entry to an MStockType.
 */
using MOT.Communication.Datatypes.Warehousing;
using System.Collections.Generic;
using System.Linq;

namespace MOT.Helpers
{
    public class MaterialQualification
    {
        List<MaterialQualification> multipleQualifications = new List<MaterialQualification>();
        /// <summary>
        /// The default "V#-#-" is a vanstock with no U, D or R flag and "-" as both qualifier and
        /// discriminator.
        /// </summary>
        string _qualification = "V#-#-";
        bool defaultSTocksTypeInitialized = false;
        List<MStockType> defaultSTocksType;

        public MaterialQualification(string qualification = null)
        {
            if (qualification != null)
            {
                _qualification = qualification;
            }
            computeMultiple(_qualification);
        }

        public string Qualification
        {
            get => _qualification;
            set
            {
                // The list is cleared first so entries from the previous string do not remain.
                multipleQualifications.Clear();
                _qualification = value;
                computeMultiple(value);
            }
        }

        /// <summary>
        /// "V#-#-;WU#A#B" gives this instance "V#-#-" and a new instance for "WU#A#B". Each entry
        /// is checked only after it is added, and an entry with a wrong letter or other than two
        /// '#' throws.
        /// </summary>
        private void computeMultiple(string value)
        {
            var ary = value.Split(';');

            foreach (string s in ary)
            {
                if (s == ary[0]) // first or primary qualification
                {
                    _qualification = s;
                    multipleQualifications.Add(this);
                }
                else
                {
                    multipleQualifications.Add(new MaterialQualification(s));
                }
                if (s == null || "VWCA".IndexOf(s[0]) < 0 || s.Split('#').Length != 3)
                {
                    throw new System.Exception("Invalid Format of Material Qualification: " + value);
                }
            }
        }

        public bool IsVanstock
        {
            get => _qualification.StartsWith("V");
        }

        public bool IsWarehouse
        {
            get => _qualification.StartsWith("W");
        }

        public bool Used
        {
            // The letter may be anywhere in the first field, so "WUD#..." is both Used and
            // Defective.
            get => _qualification.Split('#')[0].Contains("U");
        }

        public bool Defective
        {
            get => _qualification.Split('#')[0].Contains("D");
        }

        public bool Returned
        {
            get => _qualification.Split('#')[0].Contains("R");
        }

        public string Qualifier
        {
            get => _qualification.Split('#')[1];
        }

        public string Discriminator
        {
            get => _qualification.Split('#')[2];
        }

        public virtual MStockType ToStockType()
        {
            // Blank qualifier or discriminator fields are stored as "-".
            return new MStockType
            {
                Used = this.Used,
                Defective = this.Defective,
                Returned = this.Returned,
                Qualifier = string.IsNullOrWhiteSpace(this.Qualifier) ? "-" : this.Qualifier,
                Discriminator = string.IsNullOrWhiteSpace(this.Discriminator) ? "-" : this.Discriminator
            };
        }

        public virtual List<MStockType> ToStockTypes()
        {
            // An empty list is not expected once constructed; the first computed list is
            // returned again then.
            if (multipleQualifications.Count == 0 && defaultSTocksType != null)
            {
                return defaultSTocksType;
            }
            var res = multipleQualifications.Select(md => md.ToStockType()).ToList();
            if (!defaultSTocksTypeInitialized)
            {
                defaultSTocksType = res;
                defaultSTocksTypeInitialized = true;
            }
            return res;
        }
    }
}
