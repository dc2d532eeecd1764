/*
 * Gives form scripts general helpers: logging, message boxes and a blocking confirm dialog, user
 * locale data, grant checks, platform checks, URL and attachment opening, random strings and
 * list-of-value entries. seq derives the next sequence value from the strings in Rows; with Rows
 * unset it returns just the start value.
 */
namespace MOT.ViewModel.Forms.Script
{
    using EvviRel.AppBase.Utils;
    using MOT.Helpers;
    using MOT.Model;
    using MOT.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    public class UtilJSAdapter : BaseJsAdapter
    {

        /// <summary>
        /// Default alphabet for randomAlphanumeric: digits, then upper- and lower-case letters.
        /// </summary>
        private const string ALPHA_NUM = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";        

        /// <summary>
        /// Captures the first run of digits in a string.
        /// </summary>
        private static Regex NUMBER_REGEX = new Regex("([0-9]+)");
        /// <summary>
        /// Group 1 is an optional prefix ending in a non-digit and group 2 the last digit run,
        /// followed only by non-digits; "A-12x" gives prefix "A-" and 12.
        /// </summary>
        private static Regex PREFIX_NUMBER_REGEX = new Regex("(.*[^0-9])?([0-9]+)[^0-9]*$");
        

        /// <summary>
        /// Existing values of the series seq continues; null or empty makes seq return its start
        /// value.
        /// </summary>
        public List<string> Rows { get; internal set; }


        public UtilJSAdapter(FormContext ctx) : base(ctx){}

        public void log(string msg)
        {
            EvviRel.AppBase.Log.Logger.info("++++   Form JS LOG: " + msg);            
        }

        public void openExternalUrl(string url)
        {
            // A null url is ignored here, while openURL passes its argument on as is.
            if (url != null)
            {
                EvviRel.AppBase.MApplication.Instance.Platform.OpenUrlInBrowser(url);
            }
        }
        public void showMessage(string msg)
        {
            EvviRel.AppBase.MApplication.Instance.ShowMessage(EvviRel.AppBase.MApplication.Translate("Message", "Message"), msg, EvviRel.AppBase.MessageType.Info);
        }

        public void showError(string msg)
        {
            EvviRel.AppBase.MApplication.Instance.ShowMessage(EvviRel.AppBase.MApplication.Translate("Error", "Error"), msg, EvviRel.AppBase.MessageType.Info);
        }

        public void showWarning(string msg)
        {
            EvviRel.AppBase.MApplication.Instance.ShowMessage(EvviRel.AppBase.MApplication.Translate("Warning", "Warning"), msg, EvviRel.AppBase.MessageType.Warn);
        }

        public void showNotify(String msg)
        {
            showNotify(msg, null);
        }

        public void showNotify(String msg, String title)
        {
            // The title falls back to the translated Info when none is given.
            var titleText = EvviRel.AppBase.MApplication.Translate("Info", "Info");
            if (title != null)
            {
                titleText = title;
            }
            EvviRel.AppBase.MApplication.Instance.ShowMessage(titleText, msg, EvviRel.AppBase.MessageType.Warn);
        }

        public string getLanguage()
        {
            // Each missing link in the chain yields an empty string, not null.
            return MLApplication.MLInstance.ResourceModel?.User?.ContactInformation?.Language ?? "";
        }
        public string getCountry()
        {
            return MLApplication.MLInstance.ResourceModel?.User?.ContactInformation?.CountryCode ?? "";
        }
        public string getDepartmentName()
        {
            return MLApplication.MLInstance.ResourceModel?.User?.DepartmentName ?? "";
        }

        public bool isNewObject()
        {
            // A form with no object id is reported as a new object.
            return !ctx.Form.FormObjectId.HasValue;
        }

        public string seq()
        {
            return seq("1", 1);
        }

        public string seq(String startSeq)
        {
            return seq(startSeq, 1);
        }
        public bool? showConfirm(object text, object title)
        {
            // Waits on the dialog task, so the script blocks until the user answers; the title
            // falls back to the translated Info.
            var result = MOT.Utils.Messages.ShowConfirmMessage(ToString(title) ?? EvviRel.AppBase.MApplication.Translate("Info", "Info"), ToString(text));
            result.Wait();
            return result.Result;
        }

        public string seq(String startSeq, int step)
        {
            //if rows is empty use startseq
            if (Rows.IsNullOrEmpty())
            {
                return startSeq;
            }

            // From here on the last row, not the given start value, sets the prefix and the
            // returned string.
            startSeq = Rows?.Last() ?? startSeq;

            //parse sequenz prefix
            MatchCollection matchPrefixCollection = PREFIX_NUMBER_REGEX.Matches(startSeq);
            // The prefix is group 1 of the last row, or empty when the pattern finds no digits.
            string startPrefix = matchPrefixCollection.Count > 0 ? matchPrefixCollection[0]?.Groups[1]?.Value ?? "" : "";

            //find max numbers
            List<String> nrs = Rows?.FindAll(e => e.StartsWith(startPrefix)).Select(e =>
            {
                // In each row sharing the prefix, the first digit run after the prefix counts, or
                // "0" when there is none.
                MatchCollection matchCollection = NUMBER_REGEX.Matches(e.Substring(startPrefix.Length));
                return matchCollection?.Count > 0 ? matchCollection[0]?.Groups[1]?.Value : "0";
            }).ToList();
            // Orders digit strings numerically without parsing: first by length without leading
            // zeros, then ordinally. For Rows "A-9", "A-10", "A-2" the prefix is "A-", the order
            // is 2, 9, 10, and the result is "A-11".
            var maxS = nrs?.OrderBy(n => (n ?? "").TrimStart('0').Length).ThenBy(n => (n ?? "").TrimStart('0'), StringComparer.Ordinal).LastOrDefault();
            if (maxS == null)
            {
                return startSeq;
            }

            //check prefix -> return step if not match
            if (!startSeq.StartsWith(startPrefix))
            {
                return step.ToString();
            }

            //calc next seq
            int.TryParse(maxS, out int max);
            // A failed parse leaves max at 0, so a digit run beyond int range gives prefix plus
            // step; leading zeros are lost, so "A-007" becomes "A-8".
            return startPrefix + (max + step).ToString();
        }

        public bool hasGrant(String roleName)
        {
            // The second argument asks for a read grant here and a write grant in hasWriteGrant.
            return MLUserGrants.hasGrant(roleName, false);
        }

        public bool hasWriteGrant(String roleName)
        {
            return MLUserGrants.hasGrant(roleName, true);
        }


        public string randomAlphanumeric(int? length)
        {
            return randomAlphanumeric(length, null);
        }

        public string randomAlphanumeric(int? length, string s)
        {

            // A null length yields null, a zero or negative one an empty string; a null alphabet
            // uses ALPHA_NUM and an empty one yields an empty string.
            if (length == null)
            {
                return null;
            }

            if (s == null)
            {
                s = ALPHA_NUM;
            }

            if (s.Length == 0)
            {
                return "";
            }

            var sb = new StringBuilder();

            var i = 0;
            while (i < length)
            {
                // Each character is drawn on its own, using a random number bound by s.Length as
                // the index into s.
                var rnd = AppBase.Utils.RandomGenerator.RandomMaxInt(s.Length);
                sb.Append(s[rnd]);
                i++;
            }
            return sb.ToString();
        }

        public void openURL(String url)
        {
            EvviRel.AppBase.MApplication.Instance.Platform.OpenUrlInBrowser(url);
        }


        public void showAttach(long id, int cid, String hid, string name = null)
        {
            // Convert.ToInt32 throws when id exceeds the int range.
            var att = new Communication.Datatypes.MAttachment()
            {
                Filename = name,
                Id = Convert.ToInt32(id),
                ClientQueryStreamCid = cid,
                CLIENTQUERYSTREAMHID = hid
            };

            AttachmentHelper.Instance.ShowAttachment(att);
        }

        public void downloadAttach(long id, int cid, String hid, string name = null)
        {
            // Behaves exactly like showAttach.
            showAttach(id, cid, hid, name);
        }

        public Dictionary<string, String>[] createLOV()
        {
            var arr = new List<Dictionary<string, string>>();
            return arr.ToArray();
        }

        public Dictionary<String, String> createLOVEntry(String code, String caption)
        {
            return new Dictionary<String, String>
            {
                {"Caption", caption},
                {"CodeValue", code }
            };
        }

        public bool IsMRic()
        {
            // Fixed answers: this application reports itself as MOT and never as MRic.
            return false;
        }

        public bool IsMOT()
        {
            return true;
        }

        public bool IsIOSPlatform()
        {
            return MLApplication.MLInstance.Platform.ApplicationType == EvviRel.AppBase.ApplicationType.AppTypeIOS;
        }
        public bool IsWinPlatform()
        {
            return MLApplication.MLInstance.Platform.ApplicationType == EvviRel.AppBase.ApplicationType.AppTypeWin;
        }
        public bool IsAndroidPlatform()
        {
            return MLApplication.MLInstance.Platform.ApplicationType == EvviRel.AppBase.ApplicationType.AppTypeAndroid;
        }
        public void CopyToClipboard(string text)
        {
            EvviRel.AppBase.MApplication.Instance.Platform.CopyTextIntoClipboard(text);
        }
    }
}
