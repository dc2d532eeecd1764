/*
 * A data contract with an order's ids and its block values, serialisable both by the data contract
 * serializer and by the [Serializable] attribute. Every member is optional, so a message may leave
 * any of them out; the receiver then keeps the default, 0 for an id and null for a block string.
 */
using System;
using System.Runtime.Serialization;

namespace MOT.Communication.Datatypes.Task
{
    [Serializable]
    [DataContract(Namespace = "MOT")]
    public class MSperre
    {
        /// <summary>
        /// The three ids are plain ints, not nullable: an id missing from a message reads as 0,
        /// which cannot be told apart from an explicit 0.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int Id { get; set; }
        [DataMember(IsRequired = false)]
        public int OrderId { get; set; }
        [DataMember(IsRequired = false)]
        public int OrderHeadId { get; set; }
        [DataMember(IsRequired = false)]
        public string NoDelPerd { get; set; }   //Liefersperre
        [DataMember(IsRequired = false)]
        public string NoDebit { get; set; }     //Inkassosperre
        [DataMember(IsRequired = false)]
        public string NoInvc { get; set; }      //Abrechnungssperre
        [DataMember(IsRequired = false)]
        public string NoPriceProcBis { get; set; }//Preisfindungssperre       
        [DataMember(IsRequired = false)]
        public string NoShip { get; set; }             //Kommissioniersperre
        /// <summary>
        /// The blocks from here on are also strings; nothing in this type limits the values they
        /// may carry.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CreditBlock { get; set; }
        [DataMember(IsRequired = false)]
        public string SalesBlock { get; set; }
        [DataMember(IsRequired = false)]
        public string LkaBlock { get; set; }
        [DataMember(IsRequired = false)]
        public string ArapBlock { get; set; }
        [DataMember(IsRequired = false)]
        public string SafetyStockBlock { get; set; }
        [DataMember(IsRequired = false)]
        public string MdoBlock { get; set; }
    }
}
