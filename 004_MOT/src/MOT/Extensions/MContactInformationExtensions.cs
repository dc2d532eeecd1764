/*
 * Formats a contact as up to three lines of text: first and last name, then street, then zip code
 * and city, leaving out empty parts.
 */
using System;
using MOT.Communication.Datatypes.Task;

namespace MOT.Extensions
{
    public static class MContactInformationExtensions
    {

        public static string StringValue(this MContactInformation self)
        {

            String s = "";
            if (!string.IsNullOrEmpty(self.FirstName))
            {
                s = s + " " + self.FirstName;
            }
            if (!string.IsNullOrEmpty(self.LastName))
            {
                s = s + " " + self.LastName;
            }
            if (!string.IsNullOrEmpty(self.Street))
            {
                s = s + "\n" + self.Street;
            }
            if (!string.IsNullOrEmpty(self.Zipcode))
            {
                s = s + "\n" + self.Zipcode;
            }
            if (!string.IsNullOrEmpty(self.City))
            {
                s = s + " " + self.City;
            }

            // With no name set, the text starts with the street or zip line, so the leading
            // newline is cut; the final Trim then drops the space before a lone name or city, e.g.
            // " X" becomes "X".
            if (!string.IsNullOrEmpty(s) && s[0] == '\n')
            {
                s = s.Substring(1);
            }
            if (!string.IsNullOrEmpty(s))
            {
                s = s.Trim();
            }
            return s;
        }


    }
}
