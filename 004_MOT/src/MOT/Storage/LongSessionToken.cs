/*
 * Holds a long session token and its optional expiry as a row of table tblongsessiontoken; both
 * properties raise change notification through the BindableBase SetProperty helper.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes;
using System;

namespace MOT.Storage {
    [IgnoreAsBean]
    [AutoIncrementalId(true)]
    [TableName(TableName)]
    public class LongSessionToken : BindableBase {
        public const string TableName = "tblongsessiontoken";

        public int Id { get; set; }

        private DateTime? _Expires;
        public DateTime? Expires
        {
            get => _Expires;
            set => SetProperty(ref _Expires, value);
        }

        private string _Token;
        public string Token
        {
            get => _Token;
            set => SetProperty(ref _Token, value);
        }

        public LongSessionToken() {
        }

        /// <summary>
        /// Copies only the token and expiry from a session response; Id keeps its default value.
        /// </summary>
        public LongSessionToken(MLongSessionResponse st) {
            this.Token = st.Token;
            this.Expires = st.Expires;
        }
    }
}
