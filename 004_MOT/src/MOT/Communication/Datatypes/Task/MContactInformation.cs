/*
 * Holds the free-text contact and postal data of one party as string properties. Each property is
 * backed by a private field and written through SetProperty from BindableBase. Four read-only
 * properties marked Transient build display strings from those fields on every read, so they hold
 * no state of their own and always show the current values. FullName, StreetNumber and
 * StreetNumberAndInternalNumber join the non-empty parts with single spaces and trim the ends,
 * giving an empty string when nothing is set. ZipAndCity gives null in that case.
 * getJavaEntityClassName returns a fixed Java-style class name for the type.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Task
{
    /// <summary>
    /// Every field is a string with no initial value, so a new instance has all parts null; the
    /// composed properties then return an empty string, or null for ZipAndCity.
    /// </summary>
    public class MContactInformation : BindableBase, IBean
    {
        /// <summary>
        /// The backing fields are only written by the setters below; assigning one directly would
        /// skip the SetProperty call the setter makes.
        /// </summary>
        private string _AdditionalLine;
        private string _Building;
        private string _City;
        private string _Company;
        private string _Contact;
        private string _ContactName;
        private string _ContactPhone;
        private string _CountryCode;
        private string _Email;
        private string _FirstName;
        private string _Floor;
        /// <summary>
        /// _HouseNr and _HouseNrInternal are kept apart; only StreetNumberAndInternalNumber appends
        /// the internal number after the house number, and StreetNumber leaves it out.
        /// </summary>
        private string _HouseNr;
        private string _HouseNrInternal;
        private string _Language;
        private string _LastName;
        private string _Location;
        private string _MediaType;
        private string _Name;
        /// <summary>
        /// _Name, _Name2 and _Name3 are independent values; no property here combines them, unlike
        /// _FirstName and _LastName, which FullName joins.
        /// </summary>
        private string _Name2;
        private string _Name3;
        private string _NationalIdNr;
        private string _Organization;
        /// <summary>
        /// The four phone fields are separate slots stored as plain text with no format check, so
        /// any string a caller sets is kept as given.
        /// </summary>
        private string _Phone;
        private string _Phone2;
        private string _Phone3;
        private string _Phone4;
        private string _Room;
        private string _Street;
        private string _SubCity;
        private string _Title;
        private string _Zipcode;

        /// <summary>
        /// Each setter passes the backing field by reference together with the new value to
        /// SetProperty, so the write and anything that base method does on a change stay in one
        /// place; the getter returns the field as stored, null included.
        /// </summary>
        public string AdditionalLine
        {
            get
            {
                return _AdditionalLine;
            }

            set
            {
                SetProperty(ref _AdditionalLine, value);
            }
        }

        public string Building
        {
            get
            {
                return _Building;
            }

            set
            {
                SetProperty(ref _Building, value);
            }
        }

        public string City
        {
            get
            {
                return _City;
            }

            set
            {
                SetProperty(ref _City, value);
            }
        }

        public string Company
        {
            get
            {
                return _Company;
            }

            set
            {
                SetProperty(ref _Company, value);
            }
        }

        public string Contact
        {
            get
            {
                return _Contact;
            }

            set
            {
                SetProperty(ref _Contact, value);
            }
        }

        public string ContactName
        {
            get
            {
                return _ContactName;
            }

            set
            {
                SetProperty(ref _ContactName, value);
            }
        }

        public string ContactPhone
        {
            get
            {
                return _ContactPhone;
            }

            set
            {
                SetProperty(ref _ContactPhone, value);
            }
        }

        public string CountryCode
        {
            get
            {
                return _CountryCode;
            }

            set
            {
                SetProperty(ref _CountryCode, value);
            }
        }

        public string Email
        {
            get
            {
                return _Email;
            }

            set
            {
                SetProperty(ref _Email, value);
            }
        }

        public string FirstName
        {
            get
            {
                return _FirstName;
            }

            set
            {
                SetProperty(ref _FirstName, value);
            }
        }

        public string Floor
        {
            get
            {
                return _Floor;
            }

            set
            {
                SetProperty(ref _Floor, value);
            }
        }

        public string HouseNr
        {
            get
            {
                return _HouseNr;
            }

            set
            {
                SetProperty(ref _HouseNr, value);
            }
        }

        public string HouseNrInternal
        {
            get
            {
                return _HouseNrInternal;
            }

            set
            {
                SetProperty(ref _HouseNrInternal, value);
            }
        }

        public string Language
        {
            get
            {
                return _Language;
            }

            set
            {
                SetProperty(ref _Language, value);
            }
        }

        public string LastName
        {
            get
            {
                return _LastName;
            }

            set
            {
                SetProperty(ref _LastName, value);
            }
        }

        public string Location
        {
            get
            {
                return _Location;
            }

            set
            {
                SetProperty(ref _Location, value);
            }
        }

        public string MediaType
        {
            get
            {
                return _MediaType;
            }

            set
            {
                SetProperty(ref _MediaType, value);
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                SetProperty(ref _Name, value);
            }
        }

        public string Name2
        {
            get
            {
                return _Name2;
            }

            set
            {
                SetProperty(ref _Name2, value);
            }
        }

        public string Name3
        {
            get
            {
                return _Name3;
            }

            set
            {
                SetProperty(ref _Name3, value);
            }
        }

        public string NationalIdNr
        {
            get
            {
                return _NationalIdNr;
            }

            set
            {
                SetProperty(ref _NationalIdNr, value);
            }
        }

        public string Organization
        {
            get
            {
                return _Organization;
            }

            set
            {
                SetProperty(ref _Organization, value);
            }
        }

        public string Phone
        {
            get
            {
                return _Phone;
            }

            set
            {
                SetProperty(ref _Phone, value);
            }
        }

        public string Phone2
        {
            get
            {
                return _Phone2;
            }

            set
            {
                SetProperty(ref _Phone2, value);
            }
        }

        public string Phone3
        {
            get
            {
                return _Phone3;
            }

            set
            {
                SetProperty(ref _Phone3, value);
            }
        }

        public string Phone4
        {
            get
            {
                return _Phone4;
            }

            set
            {
                SetProperty(ref _Phone4, value);
            }
        }

        public string Room
        {
            get
            {
                return _Room;
            }

            set
            {
                SetProperty(ref _Room, value);
            }
        }

        public string Street
        {
            get
            {
                return _Street;
            }

            set
            {
                SetProperty(ref _Street, value);
            }
        }

        public string SubCity
        {
            get
            {
                return _SubCity;
            }

            set
            {
                SetProperty(ref _SubCity, value);
            }
        }

        public string Title
        {
            get
            {
                return _Title;
            }

            set
            {
                SetProperty(ref _Title, value);
            }
        }

        public string Zipcode
        {
            get
            {
                return _Zipcode;
            }

            set
            {
                SetProperty(ref _Zipcode, value);
            }
        }

        /// <summary>
        /// Starts from an empty string and adds each non-empty part with a leading space, then
        /// trims. With FirstName A and LastName B this builds " A B" and returns A B. With only
        /// LastName B it returns B, and with neither it returns an empty string. Whitespace-only
        /// parts pass IsNullOrEmpty and are kept, and inner spacing survives: FirstName "A " with
        /// LastName B gives A, two spaces, then B.
        /// </summary>
        [Transient]
        public string FullName
        {
            get
            {
                String name = "";
                if (!String.IsNullOrEmpty(FirstName))
                {
                    name = name + " " + FirstName;
                }
                if (!String.IsNullOrEmpty(LastName))
                {
                    name = name + " " + LastName;
                }
                // Trim removes the leading space added before the first part, and also any leading
                // or trailing whitespace that belonged to the parts themselves.
                return name.Trim();
            }
        }

        /// <summary>
        /// Uses the same joining steps as FullName, with Street first and HouseNr second. Street S
        /// and HouseNr 12 give S 12. Only HouseNr 12 gives 12, and neither gives an empty string.
        /// </summary>
        [Transient]
        public string StreetNumber
        {
            get
            {
                String streetNumber = "";
                if (!String.IsNullOrEmpty(Street))
                {
                    streetNumber = streetNumber + " " + Street;
                }
                if (!String.IsNullOrEmpty(HouseNr))
                {
                    streetNumber = streetNumber + " " + HouseNr;
                }
                return streetNumber.Trim();
            }
        }

        /// <summary>
        /// Repeats StreetNumber's two checks and adds HouseNrInternal as a third part. S, 12 and 3b
        /// give S 12 3b. With HouseNr empty it gives S 3b, with nothing marking the gap. The first
        /// two steps are copied rather than taken from StreetNumber, so a change to one must be
        /// made in both.
        /// </summary>
        [Transient]
        public string StreetNumberAndInternalNumber
        {
            get
            {
                String streetNumber = "";
                if (!String.IsNullOrEmpty(Street))
                {
                    streetNumber = streetNumber + " " + Street;
                }
                if (!String.IsNullOrEmpty(HouseNr))
                {
                    streetNumber = streetNumber + " " + HouseNr;
                }
                if (!String.IsNullOrEmpty(HouseNrInternal))
                {
                    streetNumber = streetNumber + " " + HouseNrInternal;
                }
                return streetNumber.Trim();
            }
        }

        /// <summary>
        /// Starts from null rather than an empty string and never trims, so with neither Zipcode
        /// nor City set it returns null, and anyone formatting it must handle that. Zipcode 8000
        /// and City C give 8000 C. Only City C gives C, and only 8000 gives 8000.
        /// </summary>
        [Transient]
        public string ZipAndCity
        {
            get
            {
                String zipAndCity = null;
                if (!String.IsNullOrEmpty(Zipcode))
                {
                    zipAndCity = Zipcode;
                }
                if (!String.IsNullOrEmpty(City))
                {
                    // Checking for null here keeps a lone city from getting a leading space, which
                    // matters because this property does not trim.
                    if (zipAndCity == null)
                    {
                        zipAndCity = City;
                    }
                    else
                    {
                        zipAndCity = zipAndCity + " " + City;
                    }
                }
                return zipAndCity;
            }
        }

        /// <summary>
        /// Virtual so a derived type can report its own name; this one always returns the same
        /// fixed string.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MContactInformation";
        }
    }
}
