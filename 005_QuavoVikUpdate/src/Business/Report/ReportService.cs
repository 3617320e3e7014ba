using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Update.Business.Report
{
    /// <summary>
    /// Service class that provides method for writing an update report to a temporary file
    /// and showing the report in the default text editor.
    /// </summary>
    internal class ReportService : IReportService
    {
        private readonly List<string> _lines;
        
        /// <summary>
        /// Creates and initializes a new instance of the ReportService class.
        /// </summary>
        public ReportService()
        {
            _lines = new List<string>();
        }


        /// <summary>
        /// Initializes its members and adds initial report line information, 
        /// that is creation time of report.
        /// </summary>
        public void Init()
        {
            // The time uses the local current-culture format.
            string time = "Created: " + DateTime.Now.ToString();
            _lines.Clear();
            _lines.Add(time);
            _lines.Add(string.Empty);
        }


       /// <summary>
        /// Adds a report line string to service object.
        /// </summary>
        /// <param name="line"></param>
        public void AddReportLine(string line)
        {
            _lines.Add(line);
        }


        /// <summary>
        /// Shows the report line in the default text editor.
        /// </summary>
        public void ShowReport()
        {
            string tempDirectoryName = FileHelper.GetTempDirectory();
            if (!Directory.Exists(tempDirectoryName))
            {
                Directory.CreateDirectory(tempDirectoryName);
            }
            // The same file name is used every time, so each report overwrites the previous one.
            string filePath = Path.Combine(tempDirectoryName, "Report.txt");
            CreateReport(filePath);
            // This opens the file with the shell's default application for .txt files.
            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
        }


        /// <summary>
        /// Creates an .txt file with the collected information from report lines.
        /// </summary>
        /// <param name="filePath">File path of text document to be created</param>
        public void CreateReport(string filePath)
        {
            File.WriteAllLines(filePath, _lines.ToArray());
        }


        /// <summary>
        /// Adds device information to report.
        /// </summary>
        public void AddDeviceInformation(IDevice device)
        {
            // Only Information parameters are listed, each as "Name = DisplayValue", followed by a
            // blank separator line.
            IEnumerable<IParameter> parameterList = device.GetParameterList(ParameterListType.InformationList);
            _lines.Add("Device Information:");
            foreach (IParameter parameter in parameterList)
            {
                string line = string.Format("{0} = {1}", parameter.Name, parameter.DisplayValue);
                _lines.Add(line);
            }
            _lines.Add(string.Empty);
        }
    }
}
