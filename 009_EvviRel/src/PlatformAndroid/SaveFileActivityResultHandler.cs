/*
 * Saves an in-memory byte array to a location the user picks in the system create-document picker.
 * The constructor keeps the bytes, the chooser title and the suggested file name. StartActivity
 * opens a chooser for a CSV document under RequestCode, and Execute writes every byte to the
 * returned URI in one call. Any exception while writing is shown as a localized error message,
 * while a null result or a cancellation does nothing.
 */
using System;
using System.IO;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using Java.IO;
using AndroidX.Fragment.App;
using Android.Provider;

using EvviRel.AppBase;
using C = EvviRel.AppBase.MLocalizer;

namespace EvviRel.PlatformAndroid
{
	public class SaveFileActivityResultHandler : IActivityResultListener
	{
		private byte[] data;
		private string? title;
		private string? fileNameSuggested;
		
		public SaveFileActivityResultHandler(string title, string fileNameSuggested, byte[] fileToSave)
		{
			data = fileToSave;
			this.title = title;
			this.fileNameSuggested = fileNameSuggested;
		}

		public ActivityResultListenerType Type => ActivityResultListenerType.Oneshot;
		public int RequestCode => 223344;
		
		public void Execute(Intent? data)
		{
			if (data != null)
			{
				Android.Net.Uri? uri = data.Data;

				try
				{
					Stream os = MainActivity.Context.ContentResolver.OpenOutputStream(uri);
					os.Write(this.data, 0, this.data.Length);
					os.Flush();
					os.Close();
				}
				catch
				{
					MApplication.Instance.ShowMessage(C.T("ERROR"), C.T("ERR_SAVING_FILE"), MessageType.Error);
				}
			}
		}
	
		public void Canceled()
		{
			
		}

		public void StartActivity()
		{
			Intent intent = new Intent(Intent.ActionCreateDocument);
			// The openable category limits targets to locations that can be opened as streams,
			// which OpenOutputStream in Execute relies on.
			intent = intent.SetType("text/csv").AddCategory(Intent.CategoryOpenable)
				.PutExtra(Intent.ExtraTitle, fileNameSuggested);
			MainActivity.Instance.StartActivityForResult(Intent.CreateChooser(intent, title), RequestCode);
		}
		
	}
}
