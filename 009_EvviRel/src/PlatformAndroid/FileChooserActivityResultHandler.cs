/*
 * Lets the user pick one or more files through the Android system chooser. Each returned content
 * URI becomes a PlatformFile holding an open input stream plus its display name and size.
 * StartActivity launches the chooser under this listener's request code. When the result arrives,
 * Execute picks the single or multiple path and CopyToCache fills Files. The outcome is reported
 * three ways: the task behind WaitResult (single picks only), the string callback, and an MEvent
 * raised through the platform event handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Provider;
using EvviRel.AppBase;
using EvviRel.AppBase.IO;
using EvviRel.AppBase.Log;

namespace EvviRel.PlatformAndroid
{
    public class FileChooserActivityResultHandler : IActivityResultListener
    {
        public List<PlatformFile> Files { get; private set; }
        private MEventHandler eventHandler;
        /// <summary>
        /// Completed only from the single-file path, with either the new file or the exception
        /// thrown while reading it.
        /// </summary>
        private TaskCompletionSource<PlatformFile> result = new TaskCompletionSource<PlatformFile>();

        private Action<string> callbackAction;

        public FileChooserActivityResultHandler()
        {
            Files=new List<PlatformFile>();
        }

        public FileChooserActivityResultHandler(MEventHandler hnd)
        {
            Files = new List<PlatformFile>();

            eventHandler = hnd;
        }

        public FileChooserActivityResultHandler(Action<string> callbackAction)
        {
            Files = new List<PlatformFile>();

            this.callbackAction = callbackAction;
        }


        public async Task<PlatformFile> WaitResult()
        {
           return await result.Task;
        }

        public ActivityResultListenerType Type => ActivityResultListenerType.Oneshot;

        /// <summary>
        /// StartActivity passes this same value, so the returned result can be matched to this
        /// listener.
        /// </summary>
        public int RequestCode => 112233;

        public void Execute(Intent data)
        {
            if (data != null)
            {
                // A two-file pick arrives as ClipData with ItemCount 2 and takes the loop. A
                // one-file pick in multi-select mode can come back as ClipData with one item and
                // null Data, so it also takes the loop.
                bool multiple = data.ClipData != null && (data.ClipData.ItemCount > 1 || data.Data == null);
                if (multiple)
                {
                    //(multiple)
                    for (var i = 0; i < data.ClipData.ItemCount; i++)
                    {
                        var uri = data.ClipData.GetItemAt(i).Uri;

                        CopyToCache(uri, true);
                    }
                }
                else
                {
                    //single
                    CopyToCache(data.Data);
                }

                // A caller with a callback learns here that the pick is done, with the name of
                // the first file.
                callbackAction?.Invoke(Files.FirstOrDefault()?.Name);

                if (eventHandler == null)
                    return;

                object content;
                // Event subscribers receive the whole list after a multiple pick and a single
                // PlatformFile otherwise.
                if (multiple)
                    content = Files;
                else
                    content = Files.First();

                var evt = new MEvent(content);

                MainActivity.Instance.APlatform.EventHandler.ExecuteEvent(eventHandler, evt);
            }
        }

        public void Canceled()
        {
            // A null name tells the callback that nothing was picked.
            callbackAction?.Invoke(null);
        }

        void CopyToCache(Android.Net.Uri uri, bool multiple = false)
        {
            try
            {
                var uriStream = MainActivity.Context.ContentResolver.OpenInputStream(uri);

                var newFile = new PlatformFile();
                newFile.Stream = uriStream;

                //get normal filename by uri
                Android.Database.ICursor cursor = MainActivity.Instance.ContentResolver.Query(uri, null, null, null, null);
                // When the query yields no cursor, the file keeps its stream but Name and Size
                // stay at their defaults.
                if (cursor != null)
                {
                    int nameIndex = cursor.GetColumnIndex(OpenableColumns.DisplayName);
                    int sizeIndex = cursor.GetColumnIndex(OpenableColumns.Size);
                    cursor.MoveToFirst();
                    string fileName = cursor.GetString(nameIndex);
                    long size = cursor.GetLong(sizeIndex);

                    newFile.Size = size;
                    newFile.Name = fileName;

                }

                Files.Add(newFile);
                // In multiple mode a failed item is only logged and skipped, so Files may hold
                // fewer entries than were picked.
                if (multiple==false)
                    result.SetResult(newFile);
            }
            catch (Exception e)
            {
                Logger.error(e);
                if(multiple==false)
                    result.SetException(e);
            }
        }

        public void StartActivity(bool multiple = false)
        {
            var intent = new Intent(Intent.ActionGetContent);
            // CategoryOpenable limits the choice to documents that can be opened as a stream,
            // which CopyToCache relies on.
            intent = intent.SetType("*/*").AddCategory(Intent.CategoryOpenable);
            if (multiple)
                intent.PutExtra(Intent.ExtraAllowMultiple, true);

            MainActivity.Instance.StartActivityForResult(
                Intent.CreateChooser(intent, MApplication.Translate("File", "File"))
                , RequestCode);
        }
    }
}
