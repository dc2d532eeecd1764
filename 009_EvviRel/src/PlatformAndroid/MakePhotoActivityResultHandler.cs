/*
 * Launches the device camera for a photo or video and turns the captured file into byte buffers
 * for the app. StartCapturePhoto or StartCaptureVideo reserves a temp path in msFilePath and
 * starts the capture activity under RequestCode. Execute later reads that same path, so a capture
 * must be started before its result is handled. A video's bytes are passed on as recorded. A photo
 * has its EXIF rotation applied, may get missing GPS tags added, is decoded within available
 * memory and optionally copied to the gallery, then yields a 600-pixel preview plus a JPEG shrunk
 * toward miMaxSize kilobytes. Results go out as one dictionary through the MEventHandler, when one
 * was given, and through the success callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Java.IO;

using Newtonsoft.Json.Linq;

using AndroidX.Core.Content;

using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utils.GPS;


namespace EvviRel.PlatformAndroid
{
    /// <summary> Activity result handler for capturing photos and videos</summary>
    public class MakePhotoActivityResultHandler : IActivityResultListener
    {
        /// <summary>
        /// File event Handler
        /// </summary>
        MEventHandler mhHandler;

        /// <summary>
        /// Action executed after the photo has been processed.
        /// </summary>
        System.Action<Dictionary<string, object>> mhActionSuccessfulCompleted;

        /// <summary>
        /// Action executed if nothing has been selected.
        /// </summary>
        readonly System.Action mhActionCancelled;

        /// <summary>
        /// Last bytes produced by Execute: either the raw video or the final re-encoded photo JPEG.
        /// </summary>
        byte[] mbyContent;
        /// <summary>
        /// Set by StartCapturePhoto or StartCaptureVideo and read by Execute; an ".mp4" ending
        /// selects the video branch there.
        /// </summary>
        string msFilePath;
        /// <summary>
        /// Size limit for the photo JPEG in kilobytes; Execute compares it to byte counts after
        /// multiplying by 1024.
        /// </summary>
        int miMaxSize;
        bool mbMandatoryExifGeotag;
        Position mhActualPosition;

        /// <summary>
        /// When true, StartCapturePhoto may first ask the GPS locator for a position, and Execute
        /// requires coordinates from the EXIF data or from the last GPS fix.
        /// </summary>
        public bool MandatoryGeoTagging
        {
            get
            {
                return mbMandatoryExifGeotag;
            }

            set
            {
                mbMandatoryExifGeotag= value;
            }
        }

        Position point
        {
            get
            {
                return mhActualPosition;
            }

            set
            {
                mhActualPosition = value;
            }
        }

        /// <summary>
        /// Event-based construction: results go through the MEventHandler, no callbacks are set and
        /// geotagging stays off.
        /// </summary>
        public MakePhotoActivityResultHandler(MEventHandler hnd, int maxSize)
        {
            mhHandler = hnd;
            miMaxSize = maxSize;
        }

        /// <summary>
        /// Callback-based construction: mhHandler stays null and miMaxSize stays 0.
        /// </summary>
        public MakePhotoActivityResultHandler( System.Action<Dictionary<string, object>> onSuccessfulCompleted, Action onActionCancelled, bool mandatoryExifGeoTag)
        {
            mhActionSuccessfulCompleted = onSuccessfulCompleted;
            mhActionCancelled = onActionCancelled;
            MandatoryGeoTagging = mandatoryExifGeoTag;
        }
        #region OpenFile
        public ActivityResultListenerType Type
        {
            get
            {
                return ActivityResultListenerType.Oneshot;
            }
        }

        public int RequestCode
        {
            get
            {
                // The digit separator makes this 112244; both start methods pass it to
                // StartActivityForResult so the returned result can be matched to this handler.
                return 1122_44;
            }
        }

        public void Cancelled()
        {
            mhActionCancelled();
        }
        public void Execute( Android.Content.Intent data)
        {
            AppBase.Log.Logger.info( "Executing Handler x Activityresult" );
            // If the capture app wrote nothing to the reserved path, Execute ends without raising
            // any event or callback.
            if  (System.IO.File.Exists(msFilePath)==false)  
                return;

            // A video from StartCaptureVideo is no image: its path and bytes are handed on as
            // recorded, with no preview.
            if ( msFilePath.EndsWith( ".mp4" ) )
            {
                this.mbyContent = System.IO.File.ReadAllBytes( msFilePath );
                Dictionary<string, object> confirmActionVideo = new Dictionary<string, object>();
                confirmActionVideo.Add( "Evt.File.FilePath", this.msFilePath );
                confirmActionVideo.Add( "Evt.SourceBuffer", this.mbyContent );
                if ( this.mhHandler != null )
                    MainActivity.Instance.APlatform.EventHandler.ExecuteEvent( this.mhHandler, new MEvent(confirmActionVideo) );
                if ( mhActionSuccessfulCompleted != null )
                    mhActionSuccessfulCompleted(confirmActionVideo);
                return;
            }

            // BitmapFactory ignores the EXIF orientation tag, so it is read here and applied to
            // the decoded bitmap manually.
            ExifInterface exif = new ExifInterface( msFilePath );

            
            int loatt = exif.GetAttributeInt( ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal );

            int rotationInDegrees = 0;
            Android.Media.Orientation  orientation = (Android.Media.Orientation) loatt;

            // Only the three plain rotations are handled; Normal, mirrored and transposed values
            // leave rotationInDegrees at 0.
            switch ( orientation )
            {
                case Android.Media.Orientation.Rotate90:
                    rotationInDegrees = 90; break;
                case Android.Media.Orientation.Rotate180:
                    rotationInDegrees = 180; break;
                case Android.Media.Orientation.Rotate270:
                    rotationInDegrees = 270; break;
            }

            float[] latLong;
            if ( MandatoryGeoTagging==true )
            {
                latLong = new float[2];
                // GetLatLong fills the array with latitude and longitude and returns false when
                // the file has no GPS tags.
                bool hasLatLong = exif.GetLatLong( latLong );
                if ( !hasLatLong==true )
                {
                    Position pos = MApplication.Instance.Platform.GPSLocator.LastPosition;
                    if ( pos==null )
                    {
                        // Throwing here ends Execute before any event or callback is raised.
                        throw new Exception( MApplication.Translate( "TX_ERROR_MISSING_GEOLOCATION", "Im Foto fehlen GPS-Informationen." ) );
                    }
                    exif.SetAttribute( ExifInterface.TagGpsLatitude, ToExifDms( pos.Latitude ) );
                    exif.SetAttribute( ExifInterface.TagGpsLatitudeRef, pos.Latitude < 0 ? "S" : "N" );
                    exif.SetAttribute( ExifInterface.TagGpsLongitude, ToExifDms( pos.Longitude ) );
                    exif.SetAttribute( ExifInterface.TagGpsLongitudeRef, pos.Longitude < 0 ? "W" : "E" );
                    // The tags are written into the file at msFilePath itself.
                    exif.SaveAttributes();
                }
            }

            BitmapFactory.Options options = new BitmapFactory.Options();
            // Bounds-only pass: fills OutWidth, OutHeight and OutMimeType without allocating
            // pixels; the flag is cleared so the second DecodeFile loads the image.
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeFile( this.msFilePath, options );
            options.InJustDecodeBounds = false;

            int origHeight = options.OutHeight;
            int origWidth = options.OutWidth;
            string originalFileType = options.OutMimeType;

            ActivityManager activityManager = (ActivityManager)AApplication.Instance.GetSystemService( Context.ActivityService );
            ActivityManager.MemoryInfo memoryInfo = new ActivityManager.MemoryInfo();
            activityManager.GetMemoryInfo( memoryInfo );

            // Estimates a full decode at 4 bytes per pixel; a 4000x3000 photo gives 48,000,000
            // bytes.
            int sizeInBytes = (origWidth * origHeight) * 4;

            AppBase.Log.Logger.info( "Photo: " + origWidth.ToString() + "x" + origHeight.ToString() + "@" + originalFileType + "( " + sizeInBytes.ToString() );
            options.InSampleSize = 1;
            // Doubling InSampleSize halves both sides, so the estimate drops to a quarter; with 30
            // MB available, 48,000,000 becomes 12,000,000 at InSampleSize 2 and the loop stops.
            while ( sizeInBytes>memoryInfo.AvailMem )
            {
                AppBase.Log.Logger.warn( $"Bitmap has {sizeInBytes} bytes, available memory {memoryInfo.AvailMem}, increasing reduction factor..." );
                options.InSampleSize *= 2;
                sizeInBytes = sizeInBytes / 4;
            }

            Bitmap imgorig = BitmapFactory.DecodeFile( this.msFilePath, options );

            if ( rotationInDegrees!=0 )
            {
                Matrix matrix = new Matrix();
                matrix.PreRotate( (float)rotationInDegrees );
                // For 90 and 270 degrees the new bitmap has width and height swapped.
                imgorig = Bitmap.CreateBitmap( imgorig, 0, 0, imgorig.Width, imgorig.Height, matrix, false );
            }
            if ( MApplication.Instance.StorePhotoAlsoToGallery() )
                StorePhotoToGallery( imgorig, DateTime.Now.ToString( "yyyyMMddHHmmssfff" ) + ".jpg" );
            // The preview is a separate bitmap; imgorig is kept unchanged for the main JPEG below.
            Bitmap img = this.ScaleBitmap( imgorig, 600, 600 );

            byte[] previewData;
            using ( MemoryStream orig = new MemoryStream() )
            {
                img.Compress( Bitmap.CompressFormat.Jpeg, 60, orig );
                previewData = orig.ToArray();
                AppBase.Log.Logger.info( "st2 " + previewData.Length );
            }
            double hint_qua = 100d;
            using ( MemoryStream temp = new MemoryStream() )
            {
                // Starts at quality 100 and multiplies by 0.8 while the bytes exceed the limit:
                // 100, 80, 64, 51 (51.2 rounded) and so on. It stops at the first fitting size or
                // once quality falls below 1, so the last buffer can still be over the limit; with
                // miMaxSize 0 every pass is over and only the quality floor ends the loop.
                do
                {
                    // Emptying the stream makes each pass measure only its own encoding.
                    temp.SetLength( 0 );
                    imgorig.Compress( Bitmap.CompressFormat.Jpeg, Convert.ToInt32(hint_qua), temp );
                    this.mbyContent = temp.ToArray();
                    AppBase.Log.Logger.info( $"{mbyContent.Length} (aim:{miMaxSize*1024})" );
                    if (mbyContent.Length> miMaxSize*1024)
                        hint_qua *= 0.8;
                } while ( mbyContent.Length > miMaxSize * 1024 && hint_qua >= 1 );
            }


            // Recycle frees the native pixel memory at once; from here on only byte arrays travel
            // on.
            img.Recycle();
            img = null;
            imgorig.Recycle();
            imgorig = null;
          
            // Unlike the video dictionary, this one also carries the preview under
            // Evt.SourcePOIPhoto.
            Dictionary<string, object> confirmActionCamera = new Dictionary<string, object>();
            confirmActionCamera.Add( "Evt.File.FilePath", this.msFilePath );
            confirmActionCamera.Add( "Evt.SourceBuffer", this.mbyContent );
            confirmActionCamera.Add( "Evt.SourcePOIPhoto", previewData );

            if ( this.mhHandler != null )
            {
                MainActivity.Instance.APlatform.EventHandler.ExecuteEvent( this.mhHandler, new MEvent(confirmActionCamera) );
            }

            if ( mhActionSuccessfulCompleted != null )
                mhActionSuccessfulCompleted(confirmActionCamera);
        }

        /// <summary>
        /// Any exception is only logged, so a failed gallery copy never stops Execute.
        /// </summary>
        public void StorePhotoToGallery( Bitmap orignImg, string fileName )
        {
            MainActivity mainActivity = MainActivity.Instance;

            try
            {
                // Above Android 10 the JPEG is inserted through MediaStore under DCIM/<application
                // label>; older versions write it into the public Pictures folder.
                if ( Build.VERSION.SdkInt > BuildVersionCodes.Q )
                {
                    var resolver = mainActivity.ContentResolver;
                    var contentValues = new ContentValues();

                    contentValues.Put( Android.Provider.MediaStore.IMediaColumns.DisplayName, fileName );
                    contentValues.Put( Android.Provider.MediaStore.IMediaColumns.MimeType, "image/jpeg" );
                    contentValues.Put( Android.Provider.MediaStore.IMediaColumns.RelativePath, "DCIM/" + this.getApplicationName( mainActivity ) );

                    var imageUri = resolver.Insert( Android.Provider.MediaStore.Images.Media.ExternalContentUri, contentValues );

                    var stream = resolver.OpenOutputStream(imageUri);

                    orignImg.Compress( Bitmap.CompressFormat.Jpeg, 100, stream );
                    stream.Flush();
                    stream.Close();
                }
                else
                {
                    byte[] photoBytes;
                    using ( MemoryStream temp = new MemoryStream() )
                    {
                        orignImg.Compress( Bitmap.CompressFormat.Jpeg, 100, temp );
                        photoBytes = temp.ToArray();
                    }
                    string path = System.IO.Path.Combine(
                            Android.OS.Environment.GetExternalStoragePublicDirectory( Android.OS.Environment.DirectoryPictures ).ToString(), fileName );
                    System.IO.File.WriteAllBytes( path, photoBytes );

                    // The scan broadcast lets the media index pick up a file written straight to
                    // storage.
                    var mediaScanIntent = new Intent( Intent.ActionMediaScannerScanFile );
                    
                    mediaScanIntent.SetData( Android.Net.Uri.FromFile( new Java.IO.File( path ) ) );

                    mainActivity.SendBroadcast( mediaScanIntent );

                }
            }
            catch ( Exception ex )
            {
                AppBase.Log.Logger.error( ex.Message );
            }
        }
        /// <summary>
        /// Uses the label string resource when one is set; a LabelRes of 0 falls back to the
        /// non-localized label.
        /// </summary>
        string getApplicationName( Context context )
        {
            var applicationInfo = context.ApplicationInfo;
            var stringId = applicationInfo.LabelRes;
            return stringId == 0 ? applicationInfo.NonLocalizedLabel.ToString() : context.GetString( stringId );

        }

        /// <summary>
        /// Does nothing when no cancel callback was supplied, otherwise runs it.
        /// </summary>
        public void Canceled()
        {
            System.Action cb = mhActionCancelled;
            if ( cb == null )
                return;
            cb();
        }

        // EXIF takes degrees, minutes and seconds as rationals; SetLatLong needs API 24.
        private static string ToExifDms( double value )
        {
            // The sign is dropped here because Execute writes it separately as N/S or E/W.
            value = Math.Abs( value );
            int deg = (int)value, min = (int)( ( value - deg ) * 60 );
            // For 48.1375: deg 48, 0.1375*60 = 8.25 so min 8, then 0.25*60*1000 = 15000, giving
            // "48/1,8/1,15000/1000"; the /1000 keeps seconds to three decimals.
            return $"{deg}/1,{min}/1,{(long)Math.Round( ( ( value - deg ) * 60 - min ) * 60000 )}/1000";
        }

        /// <summary>
        /// Fits the longer side to the box with aspect ratio kept: 4000x3000 into 600x600 gives
        /// ratio 6.667 and height 450, so 600x450. Square sources become exactly maxWidth by
        /// maxHeight, and smaller sources are enlarged the same way.
        /// </summary>
        private Bitmap ScaleBitmap( Bitmap source, int maxWidth, int maxHeight )
        {
            double width = (double)source.Width;
            double height = (double)source.Height;
            if ( width > height )
            {
                double widthRatio = width / (double)maxWidth;
                width = (double)maxWidth;
                height = Math.Round( height / widthRatio );
            }
            else if ( height > width )
            {
                double heightRatio = height / (double)maxHeight;
                height = maxHeight;
                width = Math.Round( width / heightRatio );
            }
            else
            {
                height = maxHeight;
                width = maxWidth;
            }

            source = Bitmap.CreateScaledBitmap( source, Convert.ToInt32( width ), Convert.ToInt32( height ), true );
            return source;
        }
        #endregion
        #region OpenCamera

        public void StartCapturePhoto( )
        {
            // The success callback is handed to UpdateGeoPosition; when that returns true, no
            // camera is started from here.
            if ( MandatoryGeoTagging==true )
            {
                var locActionCallback = this.mhActionSuccessfulCompleted;
                if ( MApplication.Instance.Platform.GPSLocator.UpdateGeoPosition( locActionCallback ) )
                {
                    return;
                }
            }

            Intent cameraIntent = new Intent( MediaStore.ActionImageCapture );
            Java.IO.File file;
            try
            {
                // CreateTempFile makes an empty file with a unique name; deleting it keeps only
                // the path, which the camera writes to and Execute checks with File.Exists.
                file = createTempFile( "IMG_", ".jpg" );
                file.Delete();
                this.msFilePath = file.AbsolutePath;
            }
            catch ( Exception )
            {
                // On failure msFilePath is left as it was and no activity starts.
                AppBase.Log.Logger.info( "Camera failed to take picture" );
                return;
            }

            // A FileProvider content URI gives the camera app write access to the private temp
            // file; the authority string has to match a provider declared for the package.
            Android.Net.Uri photoURI = AndroidX.Core.Content.FileProvider.GetUriForFile( MainActivity.Instance,
                            MainActivity.Context.PackageName + "ll", file );
            cameraIntent.PutExtra( MediaStore.ExtraOutput, photoURI );


            MainActivity.Instance.StartActivityForResult( cameraIntent, this.RequestCode );
        }

        private Java.IO.File createTempFile(  string filename, string extension )
        {
            // Prefers the file service's TempDir; without an AFileService or its TempDir, falls
            // back to FilesDir plus "/temp".
            AFileService fileService = MApplication.Instance.Platform.FileSystemService as AFileService;
            string dirPath = fileService?.TempDir;
            if ( dirPath == null )
            {
                dirPath = MainActivity.Instance.FilesDir?.ToString() + "/temp";
            }

            Java.IO.File dirFile = new Java.IO.File( dirPath );

            // Mkdir creates only the last directory level; if the parent is missing CreateTempFile
            // throws, which both callers catch.
            if ( !dirFile.Exists() )
            {
                dirFile.Mkdir();
            }

            // The name is the prefix, a generated unique part, then the extension, such as
            // IMG_…jpg.
            return Java.IO.File.CreateTempFile( filename, extension, dirFile );
        }
        #endregion
        #region Open Video
        /// <summary>
        /// Same path reservation and FileProvider steps as the photo capture, but the ".mp4"
        /// extension routes Execute to its video branch and no geotag check is made.
        /// </summary>
        public void StartCaptureVideo()
        {
            Intent videoIntent = new Intent(MediaStore.ActionVideoCapture);
            Java.IO.File file;
            try
            {
                file = createTempFile( "VID_", ".mp4" );
                file.Delete();
                this.msFilePath = file.AbsolutePath;
            }
            catch ( Exception )
            {
                AppBase.Log.Logger.info( "Camera failed to take picture" );
                return;
            }

            Android.Net.Uri videoURI = AndroidX.Core.Content.FileProvider.GetUriForFile( MainActivity.Instance,
                            MainActivity.Context.PackageName + ".ll", file );
            videoIntent.PutExtra( MediaStore.ExtraOutput, videoURI );

            MainActivity.Instance.StartActivityForResult( videoIntent, this.RequestCode );
        }
        #endregion

    }
}
