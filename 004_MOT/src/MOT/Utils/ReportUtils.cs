/*
 * Validates semicolon-separated email address lists with a regular expression and turns a captured
 * signature into an SVG document of line paths.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Report;
using MOT.Extensions;
using MOT.Storage;
using MOT.Synchronization;
using MOT.ViewModel.Report;

namespace MOT.Utils
{
	public static class ReportUtils
	{
		#region Email

		public static bool IsValidEmailAddresses(string strIn)
		{
			if (string.IsNullOrEmpty(strIn)) return false;
			
			// Each part between semicolons must pass on its own; a trailing semicolon leaves an
			// empty part, and a space after a semicolon makes the next part start with a space, so
			// both fail.
			return strIn.Split(';').All(x => IsValidEmailAddress(x));
		}

		public static bool IsValidEmailAddress(string strIn)
		{
			if (string.IsNullOrEmpty(strIn))
				return false;

			try
			{
				// The local part is either quoted or starts and ends with a letter or digit
				// without doubled dots; the domain is a bracketed dotted-number literal or dotted
				// labels. Matching ignores case and is capped at 250 ms.
				return Regex.IsMatch(strIn,
					@"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
					@"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
					RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
			}
			catch (RegexMatchTimeoutException)
			{
				// A match that runs out of time counts as invalid.
				return false;
			}
		}
		#endregion

		#region Signature

		/// <summary>
		/// Points whose X and Y are both -1 mark a pen lift between strokes.
		/// </summary>
		public static string SignatureToSvg(MSignature signature)
		{
			int minX = int.MaxValue;
			int minY = int.MaxValue;
			int maxX = int.MinValue;
			int maxY = int.MinValue;

			// The first pass finds the bounding box of the drawn points so the output can be
			// shifted to start at 0,0 and sized by the viewBox.
			for (int i = 0; i < signature.X.Length; ++i)
			{
				if (signature.X[i] != -1 || signature.Y[i] != -1)
				{
					minX = Math.Min(signature.X[i], minX);
					minY = Math.Min(signature.Y[i], minY);
					maxX = Math.Max(signature.X[i], maxX);
					maxY = Math.Max(signature.Y[i], maxY);
				}
			}

			StringBuilder builder = new StringBuilder();
			builder.AppendLine($"<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 {maxX - minX} {maxY - minY}\">");
			int kind = 0;
			// The second pass writes each stroke as one path: "M" before its first point, "L"
			// before the second, and later pairs bare, which SVG reads as further line segments.
			// Example: (10,20),(12,25),(15,30),(-1,-1) with minimums 10 and 20 gives d="M0 0 L2 5
			// 5 10".
			for (int i = 0; i < signature.X.Length; ++i)
			{
				if (signature.X[i] == -1 && signature.Y[i] == -1)
				{
					// The space left after the last coordinate pair is removed before the path
					// attributes close the element.
					if (" ".Equals(builder.ToString(builder.Length - 1, 1)))
					{
						builder.Length--;
					}
					builder.AppendLine("\" stroke =\"black\" fill=\"none\" />");
					kind = 0;
				}
				else
				{
					if (kind == 0)
					{
						builder.Append("<path d=\"M");
					}
					else if (kind == 1)
					{
						builder.Append("L");
					}
					builder.Append((signature.X[i] - minX) + " " + (signature.Y[i] - minY) + " ");
					kind++;
				}
			}

			builder.AppendLine("</svg>");

			return builder.ToString();
		}

		#endregion
	}
}
