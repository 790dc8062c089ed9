/*
 * Extension methods on ICanvas that send a snapshot of the canvas to a feed, switch the edit mode
 * with the selection cleared, and reach the underlying canvas data.
 */
using System;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Editor
{
    public static class CanvasExtensions
    {
		/// <summary>
		/// Takes a snapshot of the current canvas state and sends it to the given feed.
		/// </summary>
		public async static Task SendToFeedAsync(
			this ICanvas canvas,
			long feedId,
			byte[] referenceObjId = null)
        {
			Uri picUri = null;
			// The file save runs through DispatchAdapter. The TaskCompletionSource lets this async
			// method wait until that callback has run and set picUri before it builds the
			// sendable.
			var tcs = new TaskCompletionSource<bool>();
			new DispatchAdapter().Invoke(()=> {
				picUri = canvas.SaveCanvasToFile(null);
				tcs.SetResult(true);
			});
			await tcs.Task;
			
			var canvasObj = Sendable<ICanvasObj>.CreateCanvas(picUri,false);
			canvasObj.Obj.ReferenceId = referenceObjId;
			await canvasObj.SendToFeedAsync(feedId);
        }
                
        public static void SetEditingMode(
            this ICanvas canvas,
            CanvasBaseView.EditMode mode)
        {
            // Clearing first keeps a selection made in the old mode from carrying into the new
            // one.
            canvas.CanvasBase.ClearSelection();
            canvas.CanvasBase.EditingMode = mode;
        }

        public static CanvasData CanvasData(
            this ICanvas canvas)
        {
            return canvas.CanvasBase.CanvasData;
        }

    }
}
