/*
 * Turns a learn data model into display rows for its first four learn banks, with position and
 * time constant formatted as text. The time constant is filled in only when the model has a
 * pressure full scale, and the column visibility follows the same test. Each column also exposes a
 * fixed numeric id.
 */
using System.Windows;
using QuavoVik.Business.LearnDataAnalyzer;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Dialogs.AdaptiveLearnData
{
    internal class LearnBankDataViewModel
    {
        public string Name { get; private set; }

        public string Status { get; private set; }

        public int WarningInfo { get; private set; }

        public string Type { get; private set; }

        public string LowestMeasuredPosition { get; private set; }

        public string TimeConstantSfs { get; private set; }

        public LearnBankDataViewModel(
            LearnBankDataModel learnBankData,
            float? pressureFullScale)
        {
            Name = learnBankData.Name;
            Status = learnBankData.Status;
            WarningInfo = learnBankData.WarningInfo;
            Type = learnBankData.Type;
            // G7 keeps at most seven significant digits; for example 12.3456789 shows as "12.34568
            // %".
            LowestMeasuredPosition = string.Format("{0:G7} %", learnBankData.LowestMeasuredPosition);
            if (pressureFullScale.HasValue)
            {
                // The shown time is the bank's time constant times the full scale. The "0.###"
                // format keeps up to three decimals without trailing zeros, so 2.5 shows as "2.5
                // s" and 1.23456 as "1.235 s". Without a full scale the text stays null.
                var t95Sfs = learnBankData.TimeConstant * pressureFullScale.Value;
                TimeConstantSfs = string.Format("{0} s", t95Sfs.ToString("0.###"));
            }
        }
    }

    internal class LearnBankViewModel : BaseViewModel
    {
        public LearnBankDataViewModel LearnBank1 { get; private set; }
        public LearnBankDataViewModel LearnBank2 { get; private set; }
        public LearnBankDataViewModel LearnBank3 { get; private set; }
        public LearnBankDataViewModel LearnBank4 { get; private set; }

        public Visibility TimeConstantVisibility { get; private set; }

        public uint StatusId { get; private set; }
        public uint WarningInfoId { get; private set; }
        public uint TypeId { get; private set; }
        public uint LowestMeasuredPositionId { get; private set; }
        public uint TimeConstantSfsId { get; private set; }

        public LearnBankViewModel(LearnDataModel learnData)
        {
            // Banks are read by index 0 to 3, so the model must hold at least four; any beyond the
            // fourth are not shown.
            LearnBank1 = new LearnBankDataViewModel(learnData.LearnBanks[0], learnData.PressureFullScale);
            LearnBank2 = new LearnBankDataViewModel(learnData.LearnBanks[1], learnData.PressureFullScale);
            LearnBank3 = new LearnBankDataViewModel(learnData.LearnBanks[2], learnData.PressureFullScale);
            LearnBank4 = new LearnBankDataViewModel(learnData.LearnBanks[3], learnData.PressureFullScale);

            // Visibility uses the same HasValue test as the per-bank text, so a hidden column
            // never has text to show.
            TimeConstantVisibility = learnData.PressureFullScale.HasValue
                ? Visibility.Visible
                : Visibility.Collapsed;

            // These fixed ids are the same for every model, one per displayed column.
            StatusId = 122687745;
            WarningInfoId = 122687753;
            TypeId = 122687754;
            LowestMeasuredPositionId = 122687750;
            TimeConstantSfsId = 122687752;
        }
    }
}
