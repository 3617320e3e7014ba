using System.Runtime.CompilerServices;
using QuavoVik.Presentation.Helpers;
using Xunit;

namespace QuavoVik.Tests.Main
{
    public class ZoomHistoryTests
    {
        /// <summary>
        /// A state is taken from chart axes, which need WPF; the history only keeps it, so an empty
        /// one stands for each step.
        /// </summary>
        private static ZoomState State()
        {
            return (ZoomState)RuntimeHelpers.GetUninitializedObject(typeof(ZoomState));
        }

        [Fact]
        public void UndoGoesBackStepByStepAndRedoOnlyOne()
        {
            ZoomState first = State(), second = State(), shown = State(), undone = State(), redone = State();
            var history = new ZoomHistory();
            history.Zoom(first);
            history.Zoom(second);

            Assert.Same(second, history.Undo(shown));
            Assert.Same(first, history.Undo(undone));
            Assert.Same(undone, history.Redo(redone));
            Assert.Null(history.Redo(State()));
            Assert.Same(redone, history.Undo(State()));

            history.Reset();
            Assert.Null(history.Undo(State()));
            Assert.Null(history.Redo(State()));
        }
    }
}
