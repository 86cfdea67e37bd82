namespace ProPresenter
{
    /// <summary>
    /// Named draw modes of the plan view; the numbers are those of DrawModes.
    /// </summary>
    public class Constant
    {
        public enum DrawModes
        {
            Edge = ProLandscapeCompanion.Droid.DrawModes.edgeDraw,
            EB_Mode = ProLandscapeCompanion.Droid.DrawModes.edgeEdit
        }
    }
}
