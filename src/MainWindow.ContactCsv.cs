/*
 * Builds one CSV row of 78 columns from a MapiContact by adding fields to a single string from
 * left to right, so each value's place in the row depends only on how many columns were written
 * before it. Each group of related properties is read inside its own try block. When a group
 * throws, its catch writes the same number of empty quoted fields so the columns after it keep
 * their positions. Columns the contact does not supply are written as bare commas. Some fixed
 * columns take text from LocalizedStrings.
 */
using Aspose.Email.Mapi;
using System.Windows.Forms;

namespace PSTConverterWizard
{
     public partial class MainWindow : Form
     {
        /// <summary>
        /// Returns the row built so far. If anything outside the inner try blocks throws, the outer
        /// catch keeps the partial string rather than raising the error.
        /// </summary>
        private string ContactToCsvRow(MapiContact contact)
        {
            string str = string.Empty;
            try
            {
                // Every value is written as quote, value with its quote marks doubled, quote,
                // comma, so the row ends with a comma after its last field. A lone comma adds an
                // empty unquoted column.
                char chr = '\"';
                char ch = ',';
                try
                {
                    // C# string concatenation treats a null operand as empty, so a null name part
                    // comes out as "" without throwing. A null NameInfo throws on this first line
                    // before anything is added.
                    str = str + chr.ToString() + contact.NameInfo.DisplayNamePrefix?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.NameInfo.GivenName?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.NameInfo.MiddleName?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.NameInfo.Surname?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.NameInfo.Generation?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    // These five empty fields stand in for the five name columns, so a contact
                    // without NameInfo still puts the company name in column 6.
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                try
                {
                    // Columns 6 to 8 hold company, department and title.
                    str = str + chr.ToString() + contact.ProfessionalInfo.CompanyName?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.ProfessionalInfo.DepartmentName?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.ProfessionalInfo.Title?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                try
                {
                    // The work street has its own try so that a missing WorkAddress still produces
                    // exactly one column here, column 9.
                    str = str + chr.ToString() + contact.PhysicalAddresses.WorkAddress.Street?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                // These two commas leave columns 10 and 11 empty between the work street and the
                // work city.
                str = str + ch.ToString();
                str = str + ch.ToString();
                try
                {
                    // Columns 12 to 15 hold the work city, state or province, postal code and
                    // country. With no WorkAddress, columns 9 to 15 read "",,,"","","","",.
                    str = str + chr.ToString() + contact.PhysicalAddresses.WorkAddress.City?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.PhysicalAddresses.WorkAddress.StateOrProvince?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.PhysicalAddresses.WorkAddress.PostalCode?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.PhysicalAddresses.WorkAddress.Country?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                try
                {
                    // The home address repeats the work layout: the street in column 16, empty
                    // columns 17 and 18, then city to country in columns 19 to 22.
                    str = str + chr.ToString() + contact.PhysicalAddresses.HomeAddress.Street?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                str = str + ch.ToString();
                str = str + ch.ToString();
                try
                {
                    str = str + chr.ToString() + contact.PhysicalAddresses.HomeAddress.City?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.PhysicalAddresses.HomeAddress.StateOrProvince?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.PhysicalAddresses.HomeAddress.PostalCode?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + contact.PhysicalAddresses.HomeAddress.Country?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                // Eight empty columns, 23 to 30, come before the business fax.
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                try
                {
                    // Fax and business phone share one try block and one statement, so the row
                    // gets either both columns 31 and 32 or, when either read throws, the two
                    // empty fields of the catch.
                    str = str + chr.ToString() + contact.ElectronicAddresses.BusinessFax.FaxNumber?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString()
                        + chr.ToString() + contact.Telephones.BusinessTelephoneNumber?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                // Five empty columns, 33 to 37, come before the home phone in column 38.
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                try
                {
                    str = str + chr.ToString() + contact.Telephones.HomeTelephoneNumber?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                // Columns 39 and 40 stay empty, and the mobile number fills column 41.
                str = str + ch.ToString();
                str = str + ch.ToString();
                try
                {
                    str = str + chr.ToString() + contact.Telephones.MobileTelephoneNumber?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                // Seven empty columns, 42 to 48, come next.
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                // Column 49 is written as a quoted empty value, which is different from the bare
                // empty columns around it.
                str = str + chr.ToString() + "" + chr.ToString() + ch.ToString();
                // Column 50 and column 53 both get the same localized text, with two empty columns
                // between them.
                str = str + chr.ToString() + LocalizedStrings.StringTable.GetString(13910) + chr.ToString() + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + chr.ToString() + LocalizedStrings.StringTable.GetString(13910) + chr.ToString() + ch.ToString();
                // Four empty columns, 54 to 57, come before the first e-mail address in column 58.
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                try
                {
                    str = str + chr.ToString() + contact.ElectronicAddresses.Email1.EmailAddress?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                // Column 59 gets a second localized text, and column 60 is another quoted empty
                // value.
                str = str + chr.ToString() + LocalizedStrings.StringTable.GetString(13923) + chr.ToString() + ch.ToString();
                str = str + chr.ToString() + "" + chr.ToString() + ch.ToString();
                // Six empty columns, 61 to 66, come before the gender column.
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                try
                {
                    // Column 67 holds the ToString form of the Gender value. A null PersonalInfo
                    // makes this line throw, so the catch writes an empty field instead.
                    str = str + chr.ToString() + contact.PersonalInfo.Gender.ToString() + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
                // Ten empty columns, 68 to 77, separate gender from notes.
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                str = str + ch.ToString();
                try
                {
                    // Notes fill the last column, 78. Their quote marks are doubled, as in every
                    // quoted field of the row, so commas and line breaks stay inside the field.
                    str = str + chr.ToString() + contact.PersonalInfo.Notes?.Replace("\"", "\"\"") + chr.ToString() + ch.ToString();
                }
                catch
                {
                    str = str + chr.ToString() + chr.ToString() + ch.ToString();
                }
            }
            catch
            {
            }
            // The result is one line of text with no line break added, so the caller must add its
            // own row separator.
            return str;
        }
     }
}
