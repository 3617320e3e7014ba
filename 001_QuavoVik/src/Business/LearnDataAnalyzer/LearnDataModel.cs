/*
 * Holds the raw words of a learn bank and decodes them. Word 0 packs status, type and warning
 * info, word 1 holds the time constant, and word 2 holds an index into the position list.
 * LearnDataConverter turns the pressure and position ranges into scaled values. LearnDataModel
 * gathers the banks of one source, valve or file, with an optional pressure full scale, and
 * filters out the banks whose status is not available. Each property decodes the array again on
 * every call; nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoVik.Business.LearnDataAnalyzer
{
    internal class LearnBankDataModel
    {
        /// <summary>
        /// This is the array passed in, or the one built from the parameter value. Data returns it
        /// without copying, so changes made by callers are seen here.
        /// </summary>
        private readonly uint[] _data;

        public string Name { get; private set; }

        public LearnBankDataModel(string name, Communication.Parameters.ParameterValue data)
        {
            Name = name;
            _data = GetData(data);
        }

        public LearnBankDataModel(string name, uint[] data)
        {
            Name = name;
            _data = data;
        }

        public uint[] Data
        {
            get { return _data; }
        }

        private uint[] GetData(Communication.Parameters.ParameterValue value)
        {
            // Each list item becomes one word via ToUInt32, in list order, so word indices match
            // the item positions.
            return value.ToList().Select(item => item.ToUInt32()).ToArray();
        }

        public double[] GetPositionValues()
        {
            return LearnDataConverter.GetPositionValues(_data);
        }

        public double[] GetPressureValues(double scalingFactor)
        {
            return LearnDataConverter.GetPressureValues(_data, scalingFactor);
        }

        public bool IsAvailable()
        {
            // The low byte of word 0 is the status. For example, word 0 = 0x00030102 gives status
            // 2 (Available with warnings), type 1 (Short) and warning info 3.
            uint status = _data[0] & 0xff;
            return (status == 1 || status == 2);
        }

        public string Status
        {
            get
            {
                uint status = _data[0] & 0xff;
                switch (status)
                {
                    case 0: return "Not used";
                    case 1: return "Available";
                    case 2: return "Available with warnings";
                    default: return "<Unknown>";
                }
            }
        }

        public int WarningInfo
        {
            get
            {
                uint info = _data[0];
                // These are the upper 16 bits of word 0; the shift alone drops the status and type
                // bytes, so no mask is needed.
                return (int)(info >> 16);
            }
        }

        public string Type
        {
            get
            {
                uint type = (_data[0] >> 8) & 0xff;
                switch (type)
                {
                    case 0: return "Standard";
                    case 1: return "Short";
                    case 2: return "Calculated";
                    default: return "<Unknown>";
                }
            }
        }

        public double LowestMeasuredPosition
        {
            get
            {
                // Word 2 indexes the position array after negative entries were dropped, so it
                // counts kept entries only. An index at or past that array's length throws
                // IndexOutOfRangeException.
                uint index = _data[2];
                return GetPositionValues()[(int)index];
            }
        }

        public float TimeConstant
        {
            get { return LearnDataConverter.GetTimeConstant(_data); }
        }
    }

    internal class LearnDataModel
    {
        private readonly List<LearnBankDataModel> _banks;

        public LearnDataSource Source { get; private set; }

        public float? PressureFullScale { get; private set; }

        public LearnDataModel(LearnDataSource source, float? pressureFullScale)
        {
            Source = source;
            PressureFullScale = pressureFullScale;
            _banks = new List<LearnBankDataModel>();
        }

        public IList<LearnBankDataModel> LearnBanks
        {
            // This returns the list itself, so callers can add or remove banks without going
            // through AddLearnBank.
            get { return _banks; }
        }

        public IEnumerable<LearnBankDataModel> AvailableLearnBanks
        {
            // This is a deferred query: each enumeration rechecks every bank's status and includes
            // banks added later.
            get { return _banks.Where(learnBank => learnBank.IsAvailable()); }
        }

        public void AddLearnBank(LearnBankDataModel bank)
        {
            _banks.Add(bank);
        }
    }
    
    internal enum LearnDataSource
    {
        Valve,
        File
    }
}
