/*
 * Holds recorded chart data: sample times in seconds relative to a start, the data series, and
 * display values of the device's chart-analyzer parameters, read only while the device is
 * connected. One constructor takes the data manager's chart data and turns timestamps into offsets
 * from the first sample. Another takes only the series and leaves the time list empty. The
 * parameterless one starts empty for later filling by Append. Append and TakeLatestValues keep the
 * time list and every series index-aligned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Data;

namespace QuavoVik.Business.ValveData
{
	internal class RecordData
	{
	    #region ctor

		public RecordData()
		{
			_timeSeconds = new List<double>();
			_dataSeries = new List<ValveDataSeries>();
		    _parameterData = new List<ParameterData>();
		}

		public RecordData(IDevice device, IDataManager dataManager)
		{
			// Without a data manager, an empty ValveData is used, giving no times and no series.
			var valveData = dataManager != null ? dataManager.ChartData.Clone() : new ValveData();

			var dtStart = valveData.TimeStamps.FirstOrDefault();
			// For example, samples at 10:00:00.0, 10:00:00.5 and 10:00:01.0 become 0, 0.5 and 1.0.
			_timeSeconds = valveData.TimeStamps.Select(dt => (dt - dtStart).TotalSeconds).ToList();

			_dataSeries = valveData.DataSeries.ToList();
		    _parameterData = new List<ParameterData>();
		    if (device.IsConnected())
		    {
		        ReadChartAnalyzerParameters(device);
		    }
		    DateTime = dtStart.ToString(CultureInfo.CurrentCulture);
		    ChartTitle = string.Empty;
			ChartComment = string.Empty;
		}

		public RecordData(IDevice device, IValveData valveData)
		{
			_timeSeconds = new List<double>();
			// Times stay empty, so Count is 0 until data is appended.
			_dataSeries = valveData.DataSeries.ToList();

			_parameterData = new List<ParameterData>();
			if (device.IsConnected())
			{
				ReadChartAnalyzerParameters(device);
			}
			DateTime = System.DateTime.Now.ToString(CultureInfo.CurrentCulture);
			ChartTitle = string.Empty;
			ChartComment = string.Empty;
		}

		private void ReadChartAnalyzerParameters(IDevice device)
        {
            var parameters = device.GetParameterList(ParameterListType.ChartAnalyzer);
            foreach (var parameter in parameters)
            {
                _parameterData.Add(new ParameterData(parameter.Name, parameter.DisplayValue));
            }
		}

	    #endregion

	    #region Members
		private readonly List<double> _timeSeconds;
		private readonly List<ValveDataSeries> _dataSeries;
        private readonly List<ParameterData> _parameterData;

		public IList<double> TimeSeconds
		{
			get { return _timeSeconds; }
		}

		public IList<ValveDataSeries> DataSeries
		{
			get { return _dataSeries; }
		}

		public string DateTime { get; set; }

		public string ChartTitle { get; set; }

		public string ChartComment { get; set; }

		public AxisSettings AxisX { get; set; }

		public AxisSettings Axis1 { get; set; }

		public AxisSettings Axis2 { get; set; }

        public IList<ParameterData> ParameterData
        {
            get { return _parameterData; }
        }

        public int Count
        {
            // For example, 100 samples with 4 series give 400.
            get { return _timeSeconds.Count * _dataSeries.Count; }
        }

	    public IList<ValveDataSeries> VisibleDataSeries
	    {
	        get { return _dataSeries.Where(item => item.Visible).ToArray(); }
	    }

	    public int Capacity
	    {
	        get { return _timeSeconds.Capacity; }
	        set
	        {
	            _timeSeconds.Capacity = value;
	        }
	    }
	    #endregion

        #region Methods

		/// <summary>
		/// The appended record must have at least as many series, in the same order, or indexing
		/// throws.
		/// </summary>
		public void Append(RecordData recordData)
		{
            _timeSeconds.AddRange(recordData.TimeSeconds);
		    for (var dataSeriesIndex = 0; dataSeriesIndex < _dataSeries.Count; dataSeriesIndex++)
		    {
		        _dataSeries[dataSeriesIndex].Append(recordData.DataSeries[dataSeriesIndex]);
		    }
		}

	    /// <summary>
	    /// Keeps the last timeSpan plus one earlier sample and rebases the times to the cut. For
	    /// example, times 0,2,4,6,8,10 with 3 s give start 7; the first time above 7 is at index 4,
	    /// so 3 samples are removed, leaving 6,8,10, which become -1,1,3. When removeIndex is 0 or
	    /// less, nothing is removed or rebased. An empty time list throws.
	    /// </summary>
	    public void TakeLatestValues(TimeSpan timeSpan)
	    {
	        var lastValue = _timeSeconds.Last();
            var startTime = lastValue - timeSpan.TotalSeconds;
            var removeIndex = _timeSeconds.FindIndex(item => item > startTime) - 1;
            if (removeIndex > 0)
            {
                _timeSeconds.RemoveRange(0, removeIndex);

                for (var index = 0; index < _timeSeconds.Count; index++)
                {
                    _timeSeconds[index] = _timeSeconds[index] - startTime;
                }

                foreach (var valveDataSeries in _dataSeries)
                {
                    valveDataSeries.RemoveValues(0, removeIndex);
                }
            }
	    }
	    #endregion
	}
}
