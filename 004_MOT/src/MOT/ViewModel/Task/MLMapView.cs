using System;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.X;
using EvviRel.AppBase.UIXView.Elements.Styles;
using Newtonsoft.Json;

namespace MOT.ViewModel.Task
{
	/// <summary>
	/// Full-screen map page. The constructor adds the Leaflet, jQuery and marker cluster scripts
	/// and styles to the page head, and the page has no footer. The main panel has no padding and
	/// holds one fitted container with the fixed id "map" for the map to fill. Marker and
	/// CenterPosition are plain data shapes for map points and for the map's center.
	/// </summary>
	public class MLMapView : BasePage
	{
		public const string HtmlViewConst = "/task/Map.html";

		public MLMapView()
		{
			// These head entries are loaded in the order written, so jQuery and leaflet.js come
			// before the scripts that extend them and before the marker cluster plugin.
			HeaderExt = @"
	            <link href=""/js/leaflet/leaflet.css"" rel=""stylesheet"" type=""text/css"" />
	            <script src=""/js/jquery-1.10.2.js""></script>
	            <script src=""/js/leaflet/leaflet.js""></script>
	            <script src=""/js/leaflet/lomap_10.js""></script>
	            <script src=""/js/leaflet/param.js""></script>
	            <link rel=""stylesheet"" href=""/js/leaflet/MarkerCluster.css"" />
	            <link rel=""stylesheet"" href=""/js/leaflet/MarkerCluster.Default.css"" />
	            <script src=""/js/leaflet/leaflet.markercluster.js""></script>
            "
				;
		}

		public override string SetPageTitle()
		{
			// The title is a fixed resource key string, not a translated text.
			return "UIX.mLogistics.MLMapView";
		}

		public override void SetJSFilePath()
		{
			// Resolves to "MOT.ViewModel.Task.MLMapView.js".
			AddJSFilePath($"{this.GetType().Namespace}.{nameof(MLMapView)}.js");
		}

		public override FooterConfig SetFooterConfig()
        {
            return new FooterConfig { NoFooter = true };
        }

		
		protected override void BuildHeader()
		{
			UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("MapView_Title", "Map"),
				Html.Body);
		}


		protected override void Build(MainPanel mainPanel)
		{
			// Zero padding and Fit let the map container fill the whole panel.
			mainPanel.Padding = new ElementPadding(0d);
			// The id "map" is the name a script must use to find this container.
			mainPanel.AddChild(new VerticalPanel {Id = "map", Fit = true});
		}

	}
	
	/// <summary>
	/// One map point. It carries the task it belongs to, its coordinates, a label text and whether
	/// it is selected.
	/// </summary>
	public class Marker {
		public string Type { get; set; }
		public int TaskId { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string Text { get; set; }
		public bool Selected { get; set; }
		public int Id { get; set; }
	}  
	
	/// <summary>
	/// A map center. The coordinates default to latitude 0 and longitude 0 unless they are set.
	/// </summary>
	public class CenterPosition {
		public double Latitude { get; set; }
		public double Longitude { get; set; }

		public CenterPosition()
		{
			Latitude = 0;
			Longitude = 0;
		}
	}     
}
