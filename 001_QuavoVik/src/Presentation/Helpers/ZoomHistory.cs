using System.Collections.Generic;
using System.Linq;

namespace QuavoVik.Presentation.Helpers
{
    /// <summary>
    /// Provides UNDO and REDO zoom history
    /// </summary>
    /// <remarks>
    /// For internal use only. Not available outside the presentation layer.
    /// </remarks>
    internal class ZoomHistory
    {
        private Stack<ZoomState> _zoomUndo;
        private ZoomState _zoomRedo;

        /// <summary>
        /// Constructor
        /// </summary>
        public ZoomHistory()
        {
            _zoomUndo = new Stack<ZoomState>();
        }

        /// <summary>
        /// Resets the zoom history
        /// </summary>
        public void Reset()
        {
            _zoomUndo.Clear();
            _zoomRedo = null;
        }

        /// <summary>
        /// Zoom step
        /// </summary>
        public void Zoom(ZoomState zoomState)
        {
            _zoomUndo.Push(zoomState);
            _zoomRedo = null;
        }

        /// <summary>
        /// UNDO
        /// </summary>
        public ZoomState Undo(ZoomState currentZoomState)
        {
            ZoomState undo = null;

            if (_zoomUndo.Any())
            {
                undo = _zoomUndo.Pop();
                // The current state is kept for redo only when something was undone.
                _zoomRedo = currentZoomState;
            }

            // This returns null when there is nothing to undo, and the caller then leaves the axes
            // as they are.
            return undo;
        }

        /// <summary>
        /// REDO
        /// </summary>
        public ZoomState Redo(ZoomState currentZoomState)
        {
            ZoomState redo = _zoomRedo;
            if (redo != null)
            {
                // Redo pushes the current state back, so the next undo returns to it.
                _zoomUndo.Push(currentZoomState);
                _zoomRedo = null;
            }

            return redo;
        }
    }
}
