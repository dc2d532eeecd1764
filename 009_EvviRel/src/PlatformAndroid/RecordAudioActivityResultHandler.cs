/*
 * Starts the system sound recorder and, when it returns, turns the recording's location into a
 * file path sent as an MEvent to the handler given at construction. StartActivity issues the
 * request under RequestCode, and Execute receives the result intent. A content URI is resolved
 * through a MediaStore query for the data column, and a file URI uses its path directly. A null
 * intent, any other scheme or a cancellation sends no event.
 */
using System;
using Android.Content;
using Android.Provider;
using EvviRel.AppBase;

#nullable enable
namespace EvviRel.PlatformAndroid
{
	public class RecordAudioActivityResultHandler : IActivityResultListener
	{
		private MEventHandler senderMEventHandler;

		public RecordAudioActivityResultHandler(MEventHandler hnd)
		{
			senderMEventHandler = hnd;
		}


		public ActivityResultListenerType Type => ActivityResultListenerType.Oneshot;
		public int RequestCode => 112244;
	
		public void Execute(Intent? data)
		{
			MEvent? ev = null;
			if (data != null)
			{
				Android.Net.Uri? uri = data.Data;
				if (uri.Scheme.ToLowerInvariant() == "content")
				{
					string[] projection = { MediaStore.Audio.Media.InterfaceConsts.Data, MediaStore.Audio.Media.InterfaceConsts.Title };
					Android.Database.ICursor? cursor = MainActivity.Instance.ContentResolver.Query(uri, projection, null, null, null);
		
					int column_index = cursor.GetColumnIndexOrThrow(MediaStore.Audio.Media.InterfaceConsts.Data);
					// Only the first row is read; its data column is taken as the recording's
					// path.
					cursor.MoveToFirst();
		
					ev = new MEvent(cursor.GetString(column_index));
					MainActivity.Instance.APlatform.EventHandler.ExecuteEvent(senderMEventHandler, ev);				
				} else if (uri.Scheme.ToLowerInvariant() == "file")
				{
					ev = new MEvent(uri.Path);
					MainActivity.Instance.APlatform.EventHandler.ExecuteEvent(senderMEventHandler, ev);				
				}
			}
		}
		
		public void Canceled()
		{
			
		}

		public void StartActivity()
		{
			Intent intent = new Intent(MediaStore.Audio.Media.InterfaceConsts.RecordSound);
			MainActivity.Instance.StartActivityForResult(intent, RequestCode);
		}
	}
}
