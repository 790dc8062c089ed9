
/*
 * Selection drawing shared across platforms. Subclasses draw lines and the selected entity, while
 * this base outlines an entity from its four corners and positions two anchor handles.
 */
namespace Core.Editor
{
    public abstract class Renderer<TCanvas>
    {
        /// <summary>
        /// Reused buffer for anchor positions. GetAnchorPositionsForEntity overwrites it and
        /// returns it, so callers must copy the values before the next call.
        /// </summary>
        private readonly Vec2[] _AnchorPositions;

        public abstract void RenderLine(TCanvas c, Vec2 start, Vec2 end, Vec4 color, float scale);
        public abstract void RenderSelectedEntity(TCanvas c, Entity entity, float canvasScale);

        public Renderer()
        {
            _AnchorPositions = new Vec2[2];
            _AnchorPositions[0] = new Vec2();
            _AnchorPositions[1] = new Vec2();
        }

        public void RenderBoundingBox(TCanvas c, Entity entity, float scale)
        {
            var boundingBoxColor = EditorConstants.BoundingBoxColor;
            Vec2[] corners = entity.GetCorners();
            // The edges run 0→1→3→2→0, so corners 0 and 3 (and 1 and 2) are diagonal rather than
            // adjacent.
            RenderLine(c, corners[0], corners[1], boundingBoxColor, scale);
            RenderLine(c, corners[1], corners[3], boundingBoxColor, scale);
            RenderLine(c, corners[3], corners[2], boundingBoxColor, scale);
            RenderLine(c, corners[2], corners[0], boundingBoxColor, scale);
        }

        public Vec2[] GetAnchorPositionsForEntity(Entity entity, float canvasScale)
        {
            // Dividing by canvasScale keeps handles the same size on screen; for example, 20 px at
            // scale 2 gives 10. Corners 3 and 0 are each moved up and left by that amount.
            float anchorSize = EditorConstants.AnchorSizeHalf / canvasScale;
            Vec2[] corners = entity.GetCorners();
            _AnchorPositions[0].Set(corners[3]);
            _AnchorPositions[0].X -= anchorSize;
            _AnchorPositions[0].Y -= anchorSize;
            _AnchorPositions[1].Set(corners[0]);
            _AnchorPositions[1].X -= anchorSize;
            _AnchorPositions[1].Y -= anchorSize;
            return _AnchorPositions;
        }
    }
}
