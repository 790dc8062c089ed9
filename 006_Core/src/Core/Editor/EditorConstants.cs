
/*
 * Shared editor drawing values: the selection box colour and the anchor handle size, converted
 * once from 40 device-independent units to pixels.
 */
namespace Core.Editor
{
    public static class EditorConstants
    {
        public static readonly Vec4 BoundingBoxColor = new Vec4(255f, 255f, 255f, 255f);
        public static readonly float AnchorSize = PlatformUtils.ConvertDipToPix(40);
        public static readonly float AnchorSizeHalf = AnchorSize * 0.5f;
    }
}
