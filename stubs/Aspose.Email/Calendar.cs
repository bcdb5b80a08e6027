// Stand-in for Aspose.Email.Calendar.Appointment: an iCalendar file's text, loaded and saved as it is.
using System.IO;
using Aspose.Email.Mapi;

namespace Aspose.Email.Calendar
{
    public class Appointment
    {
        string text;
        public static Appointment Load(string path) => new Appointment { text = File.ReadAllText(path) };
        public void Save(string path, AppointmentSaveFormat format) => File.WriteAllText(path, text);
    }
}
