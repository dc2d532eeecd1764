/*
 * Switches the camera flash on and off as a torch for the barcode scanner. IsSupported checks the
 * flash feature, camera readiness, the supported flash modes and camera permission. SetTorch
 * prefers torch mode over on mode, and uses off mode to switch off. It writes the camera
 * parameters and records IsEnabled only when it found a mode to apply.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Util;
using Java.Lang;
using ZXing.Net.Mobile.Android;

namespace ZXing.Mobile.CameraAccess
{
	public class Torch
	{
		private readonly CameraController _cameraController;
		private readonly Context _context;
		/// <summary>
		/// Stays null until a torch or on mode is found. It then holds the permission check result.
		/// </summary>
		private bool? _isSupported;
		private bool _isEnabled;

		public Torch (CameraController cameraController, Context context)
		{
			_cameraController = cameraController;
			_context = context;
		}

		public bool IsSupported
		{
			get
			{
				// Results from a missing feature, an unopened camera or no matching mode are not
				// cached. Later calls check again, for example once the camera is open.
				if (_isSupported.HasValue)
					return _isSupported.Value;

				if (!_context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraFlash))
				{
					Log.Info(MobileBarcodeScanner.TAG, "Flash not supported on this device");
					return false;
				}

				if (_cameraController.Camera == null)
				{
					Log.Info(MobileBarcodeScanner.TAG, "Camera not ready");
					return false;
				}

				var supportedModes = _cameraController.Camera.GetParameters().SupportedFlashModes;
				if (supportedModes != null)
				{
					if (supportedModes.Contains(Android.Hardware.Camera.Parameters.FlashModeTorch) ||
					    supportedModes.Contains(Android.Hardware.Camera.Parameters.FlashModeOn))
					{
						// A false permission result is cached too, so later calls return false
						// without checking again.
						_isSupported = PermissionsHandler.CheckCameraPermissionGranted();
					}
				}

				return _isSupported != null && _isSupported.Value;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			private set
			{
				_isEnabled = value;
			}
		}

		public void TurnOn()
		{
			SetTorch(true);
		}

		public void TurnOff()
		{
			SetTorch(false);
		}


		public void Toggle()
		{
			// Flips the recorded state, not a state read back from the camera.
			SetTorch(!IsEnabled);
		}


		void SetTorch(bool on)
		{
			// Asking for the state already recorded returns early and does not touch the camera
			// parameters.
			if (!IsSupported || IsEnabled == on)
				return;

			if (_cameraController.Camera == null)
			{
				Log.Info(MobileBarcodeScanner.TAG, "Camera not ready yet");
				return;
			}

			var p = _cameraController.Camera.GetParameters();

			var supportedFlashModes = p.SupportedFlashModes;
			string flashMode;

			// If we're turning torch on ... do so.
			if (on)
			{
				// Set flash mode to torch first if supported
				if (supportedFlashModes.Contains(Android.Hardware.Camera.Parameters.FlashModeTorch))
					flashMode = Android.Hardware.Camera.Parameters.FlashModeTorch;
				else if (supportedFlashModes.Contains(Android.Hardware.Camera.Parameters.FlashModeOn))
					flashMode = Android.Hardware.Camera.Parameters.FlashModeOn;
				else
					flashMode = string.Empty;
			}
			else
			{
				// Set flash mode to off
				flashMode = string.Empty;
				// With no off mode supported, flashMode stays empty. Nothing is applied and
				// IsEnabled stays true.
				if (supportedFlashModes != null)
				{
					if (supportedFlashModes.Contains(Android.Hardware.Camera.Parameters.FlashModeOff))
						flashMode = Android.Hardware.Camera.Parameters.FlashModeOff;
				}
			}

			// IsEnabled changes only after SetParameters returns.
			if (!string.IsNullOrEmpty(flashMode))
			{
				p.FlashMode = flashMode;
				_cameraController.Camera.SetParameters(p);
				IsEnabled = on;
			}
		}
	}
}
