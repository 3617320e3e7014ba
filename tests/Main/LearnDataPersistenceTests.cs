/*
 * Tests decoding and storing of adaptive learn banks. BankData builds a bank of 124 raw words and
 * stores floats by their bit patterns through Bits. The decoding test then checks the status
 * texts, the scaled pressures and positions and the lowest position. The persistence tests save
 * four such banks, load them back, and check that incomplete or malformed files are refused.
 */
using System;
using System.IO;
using System.Linq;
using QuavoVik.Business.LearnDataAnalyzer;
using QuavoVik.Data;
using Xunit;

namespace QuavoVik.Tests.Main
{
    public class LearnDataPersistenceTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file, which Save overwrites and Dispose deletes.
        /// </summary>
        private readonly string _path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(_path);
        }

        /// <summary>
        /// 124 words: status 2, type 1 and warning 3 in word 0, time constant 0.5, lowest position
        /// index 1, three pressures and three positions, the unused slots zero and negative.
        /// </summary>
        private static uint[] BankData(float first)
        {
            var data = new uint[124];
            // The lowest byte holds 2, the next byte 1 and the third byte 3, giving the status,
            // type and warning that the summary lists.
            data[0] = 0x00030102;
            data[1] = Bits(0.5f);
            data[2] = 1;
            for (int i = 0; i < 3; i++)
            {
                // Pressures go in words 4 to 6 and positions in words 64 to 66. With first = 1 the
                // pressures are 1, 2 and 3 and the positions 0.1, 0.2 and 0.3.
                data[4 + i] = Bits(first + i);
                data[64 + i] = Bits(0.1f * (i + 1));
            }
            for (int i = 67; i < 124; i++)
            {
                data[i] = Bits(-1f);
            }
            return data;
        }

        private static uint Bits(float value)
        {
            // Reinterprets the float's four bytes as a uint without converting the number. The
            // decoder reverses the same byte order, so the value comes back exactly.
            return BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
        }

        [Fact]
        public void BankWordsAreDecoded()
        {
            var bank = new LearnBankDataModel("Bank", BankData(1f));

            Assert.True(bank.IsAvailable());
            Assert.Equal("Available with warnings", bank.Status);
            Assert.Equal("Short", bank.Type);
            Assert.Equal(3, bank.WarningInfo);
            Assert.Equal(0.5f, bank.TimeConstant);
            // Pressures are multiplied by the argument, so 1, 2 and 3 become 1000, 2000 and 3000.
            // Only three values are expected, so the zero pressure words after them are not
            // returned.
            Assert.Equal(new[] { 1000.0, 2000.0, 3000.0 }, bank.GetPressureValues(1000));
            // Positions come out multiplied by 100 and are rounded because 0.1f is not exact. The
            // negative words from 67 on are not returned.
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, bank.GetPositionValues().Select(item => Math.Round(item, 4)));
            // Word 2 holds index 1, which selects the second position: 0.2 × 100 = 20.
            Assert.Equal(20.0, bank.LowestMeasuredPosition, 4);
        }

        [Fact]
        public void SavedLearnDataLoadsBackWithAllWords()
        {
            var model = new LearnDataModel(LearnDataSource.Valve, 2.5f);
            for (int i = 1; i <= 4; i++)
            {
                model.AddLearnBank(new LearnBankDataModel("Bank " + i, BankData(i)));
            }
            new LearnDataPersistence().Save(_path, model);

            LearnDataModel loaded = new LearnDataPersistence().Load(_path);

            // Whatever source the saved model had, a loaded model reports File.
            Assert.Equal(LearnDataSource.File, loaded.Source);
            Assert.Equal(2.5f, loaded.PressureFullScale);
            Assert.Equal(model.LearnBanks.Select(bank => bank.Data), loaded.LearnBanks.Select(bank => bank.Data));
        }

        [Fact]
        public void FileWithoutAllBanksOrWithALineWithoutSeparatorIsRefused()
        {
            File.WriteAllLines(_path, Enumerable.Range(1, 3).Select(i => "Pressure Control.Adaptive Learn.Learn Bank " + i + ".Data;[0]=1 "));
            // Three bank lines are not enough for Load, and it returns null instead of throwing.
            Assert.Null(new LearnDataPersistence().Load(_path));

            File.WriteAllLines(_path, new[] { "Pressure Control.Adaptive Learn.Learn Bank 1.Data;[0]=1 ", "" });
            // The blank second line has none of the separators the first line has. That is a
            // format error and throws, unlike the missing banks above.
            Assert.Throws<FileFormatException>(() => new LearnDataPersistence().Load(_path));
        }
    }
}
