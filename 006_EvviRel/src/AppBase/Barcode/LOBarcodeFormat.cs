/*
 * Holds barcode format names as string constants, each equal to its own identifier, so formats can
 * be stored, passed or compared as plain strings.
 */
namespace AppBase.Barcode;


public static class LOBarcodeFormat
{
	public const string RSS_EXPANDED = "RSS_EXPANDED";
	public const string RSS_14 = "RSS_14";
	public const string QR_CODE = "QR_CODE";
	public const string PDF_417 = "PDF_417";
	public const string MAXICODE = "MAXICODE";
	public const string UPC_EAN_EXTENSION = "UPC_EAN_EXTENSION";
	public const string EAN_8 = "EAN_8";
	public const string EAN_13 = "EAN_13";
	public const string DATA_MATRIX = "DATA_MATRIX";
	public const string CODE_93 = "CODE_93";
	public const string CODE_39 = "CODE_39";
	public const string CODE_128 = "CODE_128";
	public const string CODABAR = "CODABAR";
	public const string AZTEC = "AZTEC";
	public const string UPC_A = "UPC_A";
	public const string UPC_E = "UPC_E";
	public const string PARTIAL = "PARTIAL";
	public const string ISBN_10 = "ISBN_10";
	public const string ISBN_13 = "ISBN_13";
	public const string I_25 = "I_25";
	/// <summary>
	/// DATABAR_EXP and DATABAR are separate strings from RSS_EXPANDED and RSS_14, so a plain string
	/// comparison treats them as distinct formats.
	/// </summary>
	public const string DATABAR_EXP = "DATABAR_EXP";
	public const string DATABAR = "DATABAR";
	public const string ITF = "ITF";
}
