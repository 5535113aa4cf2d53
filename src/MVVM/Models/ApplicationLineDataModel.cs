using System.Collections.Generic;

namespace Killer.MVVM.Models
{
    /// <summary>
    /// The history of one application's traffic, one value per update, drawn as one chart line.
    /// </summary>
    public class ApplicationLineDataModel
    {
        public string Application { get; set; }

        public List<double> LineData { get; set; }

        public ApplicationLineDataModel(string application, List<double> lineData)
        {
            Application = application;
            LineData = lineData;
        }
    }
}
