/*
 * Describes one attached file by id, hid and name; only those three are serialized, while
 * Attachment and TmpFilename stay transient. DownloadCmd shows the file through AttachmentHelper,
 * building the MAttachment on first use.
 */
using System.IO;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui.Command;
using Newtonsoft.Json;
using MOT.Communication.Datatypes;
using MOT.Helpers;

namespace MOT.ViewModel.Forms.Components
{
    public class UIAttachmentValue
    {
        public long id { get; set; }
        public string hid { get; set; }
        public string FileName { get; set; }
        [JsonIgnore, Transient(CommTransient = true)]
        public MAttachment Attachment { get; set; }
        [Transient(CommTransient = true)]
        public string TmpFilename { get; set; }
        private RelayCommand _DownloadCmd;

        [Transient]
        public RelayCommand DownloadCmd
        {
            get
            {
                return _DownloadCmd;
            }
        }

        private string FileExtension
        {
            get
            {
                // Path.GetExtension keeps the leading dot, e.g. "report.pdf" gives ".pdf".
                return Path.GetExtension(FileName);
            }
        }

        public UIAttachmentValue()
        {
            _DownloadCmd =new RelayCommand(Download);
        }

        private void Download(object userData)
        {
            // Built once from the serialized fields and reused on later downloads; Convert.ToInt32
            // throws when id is outside the int range.
            if (Attachment == null)
            {
                Attachment = new MAttachment
                {
                    Id = System.Convert.ToInt32(id),
                    Name = FileName,
                    FileExtension = FileExtension,
                    ClientQueryStreamCid = 10055,
                    CLIENTQUERYSTREAMHID = hid
                };
            }

            AttachmentHelper.Instance.ShowAttachment(Attachment);
        }

    }
}
