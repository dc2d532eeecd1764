/*
 * Bridges script calls from form web views to a map screen, external map and navigation apps, and
 * the device GPS. The three map and navigation methods each take a JSON string holding one
 * position object or an array of them. They parse it with Json.NET into a list of tokens and act
 * on each entry, and any parsing or conversion exception is caught and shown to the user along
 * with the raw input. The GPS methods queue the start of location updates on the UI thread and
 * return the last known position as JSON or as invariant-culture text, or null when there is none.
 * The PascalCase methods are obsolete forwarders to the lower-case ones.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utils.GPS;
using EvviRel.AppBase.X;
using MOT.Storage;
using MOT.ViewModel.Task;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Forms.Script
{
    public class GeoMapJsAdapter
    {
        /// <summary>
        /// Captured once when the adapter is created and used only by startGPSListening; the
        /// position getters read the platform GPS locator again on every call.
        /// </summary>
        private readonly GPSLocator _gpsProvider = MLApplication.MLInstance.Platform.GPSLocator;

        /// <summary>
        /// Collects markers from the input into a fresh map view model and opens the map web view
        /// only if at least one marker was added; otherwise an error is shown and logged.
        /// </summary>
        public void openMap(string jsObject)
        {
            Log.Logger.info("Request to open Map " + jsObject);
            MLMapViewModel myMapViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateMapViewModel(null);
            try
            {
                JContainer obj = (JsonConvert.DeserializeObject(jsObject)) as JContainer;
                List<JToken> requests = new List<JToken>();

                // An array contributes each element as its own request, while any other container
                // is treated as a single request.
                if (obj is JArray)
                {
                    requests.AddRange((obj as JArray).ToList());
                }
                else
                {
                    requests.Add(obj);
                }

                foreach (JToken request in requests)
                {
                    if (request["Marker"] != null)
                    {
                        request["Marker"].ToObject<string>().IsNullOrEmpty();
                    }
					// Entries missing either coordinate, or holding an empty one, are skipped
					// silently; for example {"Marker":"A","Latitude":45.1,"Longitude":9.2} adds
					// marker A at 45.1, 9.2, while an entry with "Longitude":"" adds nothing.
					if (request["Longitude"] != null && !request["Longitude"].ToObject<string>().IsNullOrEmpty() && request["Latitude"] != null && !request["Latitude"].ToObject<string>().IsNullOrEmpty())
					{
						// AddMarker receives the marker text (null when absent), then latitude,
						// then longitude; ToObject<double> also converts numeric strings such as
						// "45.1".
						myMapViewModel.AddMarker(  request["Marker"]?.ToObject<string>(),
                                                    request["Latitude"].ToObject<double>(),
                                                    request["Longitude"].ToObject<double>());
					}
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining entries from being processed, but markers
                // already added are kept, and the map below still opens if any exist.
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), jsObject, MessageType.Error);
            }

            // Opening depends only on the collected markers, so input that parsed but held no
            // usable coordinates ends in the coordinate error below.
            if (myMapViewModel.Markers.IsNullOrEmpty() == false)
            {
                XScreen mapScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/Map.html", myMapViewModel);
                // When a screen with the Map.html stack marker already exists, the stack is taken
                // back to that marker and then one screen further before navigating, so the
                // earlier map does not stay underneath the new one.
                if(XApplication.Instance.HasScreenByStackMarker("/task/Map.html"))
                {
                    XApplication.Instance.BackToPreviousMarker("/task/Map.html", true, null, true);
                    XApplication.Instance.BackToPreviousScreen();
                }
                XApplication.Instance.NavigateTo(mapScreen, NavigationType.Back);
            }
            else
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                     MApplication.Translate("FildJSAdapter.CoordinateError", "Bad Coordinate!\nMap view cannot be open!"),
                     MessageType.Error);
                Log.Logger.error("Error Parsing Request to open Map " + jsObject + " : MAP NOT OPEN!!!!");
            }
        }

        /// <summary>
        /// Opens an external map at an address or a coordinate, using the URL template stored in
        /// the GMAP_URL parameter; an Address property takes precedence over coordinates, and an
        /// entry without Marker is only logged and still processed.
        /// </summary>
        public void openGMap(string jsObject)
        {
            Log.Logger.info("Request to open GMap " + jsObject);
            try
            {
                JContainer obj = (JsonConvert.DeserializeObject(jsObject)) as JContainer;
                List<JToken> requests = new List<JToken>();

                if (obj is JArray)
                {
                    requests.AddRange((obj as JArray).ToList());
                }
                else
                {
                    requests.Add(obj);
                }

                foreach (JToken request in requests)
                {
                    if (request["Marker"] == null)
                    {
                        Log.Logger.error("Position object has not Mark propery");
                    }

                    // The parameter is read for each entry, and when it is empty the whole call
                    // stops with a warning before anything is opened.
                    string gmap_url = ParametersStorage.Instance.Get("GMAP_URL");
                    if(gmap_url.IsNullOrEmpty())
                    {
                         MApplication.Instance.ShowMessage("Warning", "Not possible to open gmaps", MessageType.Warn);
                         Log.Logger.error("Parameter GMAP_URL not set");
                         return;
                    }
                    if (request["Address"] == null)
                    {
                        #region Latitude/Longitude
                        if (request["Longitude"]==null)
                        {
                            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), "Position object has not Longitude propery", MessageType.Error);
                        }
                        if (request["Latitude"] == null)
                        {
                            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), "Position object has not Latitude propery", MessageType.Error);
                        }
                        // The method returns after the first coordinate entry, so later entries in
                        // an array are not reached; address entries do not return, so each of them
                        // is opened in turn.
                        MApplication.Instance.Platform.GMapUtils.OpenGMapAtGeoCoordinate(gmap_url, request["Latitude"].ToObject<double>(), request["Longitude"].ToObject<double>(), false);
                        return;
                        #endregion
                    }
                    else
                    {
                        #region Address
                        MApplication.Instance.Platform.GMapUtils.OpenGMapAtAddress(gmap_url, request["Address"].ToObject<string>(), false);
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), jsObject, MessageType.Error);
            }
        }

        /// <summary>
        /// Launches an external navigation app through a URL built from the entry's coordinate
        /// tokens; as in openGMap, the first coordinate-only entry ends the call.
        /// </summary>
        public void startSygicNavigation(string jsObject)
        {
            Log.Logger.info("Request start navigation " + jsObject);
            try
            {
                JContainer obj = (JsonConvert.DeserializeObject(jsObject)) as JContainer;
                List<JToken> requests = new List<JToken>();

                if (obj is JArray)
                {
                    requests.AddRange((obj as JArray).ToList());
                }
                else
                {
                    requests.Add(obj);
                }

                foreach (JToken request in requests)
                {
                    if (request["Address"] == null)
                    {
                        #region Latitude/Longitude
                        if (request["Longitude"]==null)
                        {
                            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), "Position object has not Longitude propery", MessageType.Error);
                        }
                        if (request["Latitude"] == null)
                        {
                            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), "Position object has not Latitude propery", MessageType.Error);
                        }
                        // The tokens are written as their plain text, longitude first; Latitude
                        // 45.1 and Longitude 9.2 give a URL ending in "|9.2|45.1|drive".
                        string loc = $"com.sygic.aura://coordinate|{request["Longitude"]}|{request["Latitude"]}|drive";

                        MApplication.Instance.Platform.OpenUrlInBrowser(loc);
                        return;
                        #endregion
                    }
                    else
                    {
                        #region Address
                        string loc = $"com.sygic.aura://coordinate|{request["Latitude"]}|{request["Longitude"]}|drive";

                        MApplication.Instance.Platform.OpenUrlInBrowser(loc);

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), jsObject, MessageType.Error);
            }
        }

        /// <summary>
        /// Obsolete PascalCase entry points forward unchanged to the lower-case methods, so scripts
        /// using either spelling get the same behaviour.
        /// </summary>
        [Obsolete("This property is obsolete. Use startGPSListening instead.")]
        public bool StartGPSListening(int minTime, double minDistance) => startGPSListening(minTime, minDistance);

        /// <summary>
        /// Returns true when the locator is already listening or once the start has been queued on
        /// the UI thread. The start itself runs later, so an exception from StartListening is not
        /// caught here, and true does not mean listening has begun.
        /// </summary>
        public bool startGPSListening(int minTime, double minDistance)
        {
            Log.Logger.info($"{this}.StartGPSListening Requested..minTime:'{minTime}' - minDistance:'{minDistance}'");
            if(_gpsProvider.IsListening)
            {
                Log.Logger.info($"{this}: GPS is already Listening!");
                return true;
            }
            try
            {
                MApplication.Instance.PostponeExecuteInUI(() => { _gpsProvider.StartListening(minTime, minDistance); });
                return true;
            }
            catch (Exception e)
            {
                Log.Logger.error(e);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Error);
                return false;
            }

        }

        [Obsolete("This property is obsolete. Use getGPSCoordinates instead.")]
        public string GetGPSCoordinates(bool showWarningMessage) => getGPSCoordinates(showWarningMessage);

        /// <summary>
        /// Returns {"Latitude":45.1,"Longitude":9.2} as a JSON string for a position at 45.1, 9.2,
        /// or null when no position has been recorded yet.
        /// </summary>
        public string getGPSCoordinates(bool showWarningMessage)
        {
            Position position = MLApplication.MLInstance.Platform.GPSLocator.LastPosition;

            Log.Logger.info($"{this}.GetGPSCoordinates: Position: {position}");

            if (position == null)
            {
                // The warning is queued on the UI thread, so the null result reaches the script
                // without waiting for the message.
                if (showWarningMessage)
                {
                    MApplication.Instance.PostponeExecuteInUI(() => MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                        MApplication.Translate("GeoMapJsAdapter.GetGPSCoordinates.NoGPSCoordinates", "No gps coordinates available"), MessageType.Info));
                }
                return null;
            }
            else
            {
                JObject ret = new JObject { { "Latitude", position.Latitude }, { "Longitude", position.Longitude } };
                return JsonConvert.SerializeObject(ret);
            }
        }

        [Obsolete("This function is obsolete. Use getGPSLatitude instead.")]
        public string GetGPSLatitude(bool showWarningMessage) => getGPSLatitude(showWarningMessage);

        /// <summary>
        /// Uses the same null handling as getGPSCoordinates but returns only the latitude as text.
        /// </summary>
        public string getGPSLatitude(bool showWarningMessage)
        {
            Position position = MLApplication.MLInstance.Platform.GPSLocator.LastPosition;

            if (position == null)
            {
                if (showWarningMessage)
                {
                    MApplication.Instance.PostponeExecuteInUI(() => MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                            MApplication.Translate("GeoMapJsAdapter.GetGPSLatitude.NoGPSLatitude", "No gps latitude available"), MessageType.Info)
                        );
                }
                return null;
            }
            else
            {
                // The invariant culture is used, so this reads 45.1, matching the JSON from
                // getGPSCoordinates.
                return position.Latitude.ToString(CultureInfo.InvariantCulture);
            }
        }

        [Obsolete("This function is obsolete. Use getGPSCoordinates instead.")]
        public string GetGPSLongitude(bool showWarningMessage) => getGPSLongitude(showWarningMessage);
        
        /// <summary>
        /// Mirrors getGPSLatitude for the longitude, giving for example "9.2" for longitude 9.2
        /// whatever the device culture.
        /// </summary>
        public string getGPSLongitude(bool showWarningMessage)
        {
            Position position = MLApplication.MLInstance.Platform.GPSLocator.LastPosition;

            if (position == null)
            {
                if (showWarningMessage)
                {
                    MApplication.Instance.PostponeExecuteInUI(() => MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                        MApplication.Translate("GeoMapJsAdapter.GetGPSLongitude.NoGPSLongitude", "No gps longitude available"), MessageType.Info)
                    );
                }
                return null;
            }
            else
            {
                return position.Longitude.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
