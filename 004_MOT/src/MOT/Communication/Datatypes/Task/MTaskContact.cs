/*
 * Describes one contact attached to a task: an integer type code, a reference, a job title, an
 * optional MLocation and a nested MContactInformation that the constructor creates.
 * ContactTypeString derives a display text from the whole contact on each read. AssignContactValue
 * writes another contact's values into this instance's existing ContactInformation instead of
 * swapping the object, so code holding this instance keeps its reference and sees the new values.
 * Clone goes the other way and yields a separate copy. IsValid decides whether the contact carries
 * any usable detail at all.
 */
using System;
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Converters;
using Newtonsoft.Json;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskContact : BindableBase, IBean
    {
        [Transient]
        public string ContactTypeString
        {
            get
            {
                // A new converter is built on every read, and the whole contact is passed to it,
                // so the text is recomputed from the current state and never stored.
                return new ContactTypeToStringConverter().Convert(this);
            }
        }

        /// <summary>
        /// Starts at -1 until something assigns a sequence. JsonIgnore keeps it out of JSON written
        /// or read by Newtonsoft, and it bypasses SetProperty.
        /// </summary>
        [Transient]
        [JsonIgnore]
        public int ShowSequence { get; set; } = -1;

        
        public MTaskContact()
        {
            // Creating ContactInformation here lets AssignContactValue and IsValid work on a fresh
            // contact; the public setter can still replace it later, including with null.
            _ContactInformation = new MContactInformation();
        }

        private MLocation _location;
        public MLocation Location
        {
            get { return _location; }
            set { SetProperty(ref _location, value); }
        }

        /// <summary>
        /// Copies ContactType, Reference and the listed contact-information fields one by one.
        /// JobTitle, Id and this contact's own Location are left unchanged. Both newContact and the
        /// two ContactInformation objects must be non-null, because each line dereferences them
        /// directly. Each assignment goes through the target's own setter.
        /// </summary>
        public void AssignContactValue(MTaskContact newContact)
        {
            ContactType = newContact.ContactType;
            Reference = newContact.Reference;
            ContactInformation.AdditionalLine = newContact.ContactInformation.AdditionalLine;
            ContactInformation.City = newContact.ContactInformation.City;
            ContactInformation.CountryCode = newContact.ContactInformation.CountryCode;
            ContactInformation.Email = newContact.ContactInformation.Email;
            ContactInformation.FirstName = newContact.ContactInformation.FirstName;
            ContactInformation.HouseNr = newContact.ContactInformation.HouseNr;
            ContactInformation.Language = newContact.ContactInformation.Language;
            ContactInformation.LastName = newContact.ContactInformation.LastName;
            ContactInformation.HouseNrInternal = newContact.ContactInformation.HouseNrInternal;
            ContactInformation.Name = newContact.ContactInformation.Name;
            ContactInformation.Phone = newContact.ContactInformation.Phone;
            ContactInformation.Phone2 = newContact.ContactInformation.Phone2;
            ContactInformation.Phone3 = newContact.ContactInformation.Phone3;
            ContactInformation.Phone4 = newContact.ContactInformation.Phone4;
            ContactInformation.Street = newContact.ContactInformation.Street;
            ContactInformation.Title = newContact.ContactInformation.Title;
            ContactInformation.Zipcode = newContact.ContactInformation.Zipcode;
            ContactInformation.Organization = newContact.ContactInformation.Organization;
            ContactInformation.Location = newContact.ContactInformation.Location;
            ContactInformation.Building = newContact.ContactInformation.Building;
            ContactInformation.Company = newContact.ContactInformation.Company;  
        }

        /// <summary>
        /// A deep copy, so a picker can mark and change it without touching the task's contact.
        /// </summary>
        public MTaskContact Clone()
        {
            return EvviRel.AppBase.Utilities.Cloner.Clone(this);
        }

        /// <summary>
        /// Returns true as soon as any one of seven fields passes as non-empty: LastName, HouseNr,
        /// City, Phone, Phone2, Phone3 or Email. For example, a contact with only an Email is
        /// valid, while one with only a Street or a FirstName is not, because Phone4, FirstName,
        /// Name, Street and Zipcode are never checked. A null ContactInformation feeds null into
        /// every check through ?. instead of throwing.
        /// </summary>
        public bool IsValid()
        {
            if ((ContactInformation?.LastName).IsNullOrEmpty())
            {
                if ((ContactInformation?.HouseNr).IsNullOrEmpty())
                {
                    if ((ContactInformation?.City).IsNullOrEmpty())
                    {
                        if ((ContactInformation?.Phone).IsNullOrEmpty())
                        {
                            if ((ContactInformation?.Phone2).IsNullOrEmpty())
                            {
                                if ((ContactInformation?.Phone3).IsNullOrEmpty())
                                {
                                    if ((ContactInformation?.Email).IsNullOrEmpty())
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

            }

            return true;
        }
        
        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskContact";
        }

        /// <summary>
        /// Backing field that is filled by the constructor. Replacing the whole object through the
        /// setter drops any values written into the earlier instance.
        /// </summary>
        private MContactInformation _ContactInformation;
        
        public MContactInformation ContactInformation { get { return _ContactInformation; } set { SetProperty(ref _ContactInformation, value); } }
        private int _ContactType;
        private int _Id;
        private string _JobTitle;
        private string _Reference;
        
        /// <summary>
        /// ContactType is a raw integer code that the setter does not check. ContactTypeString is
        /// the only derived view of it shown here.
        /// </summary>
        public int ContactType { get { return _ContactType; } set { SetProperty(ref _ContactType, value); } }
        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }
        public string JobTitle { get { return _JobTitle; } set { SetProperty(ref _JobTitle, value); } }
        public string Reference { get { return _Reference; } set { SetProperty(ref _Reference, value); } }
    }
}
