namespace ProPresenter
{
    /// <summary>
    /// Named draw modes of the plan view; the numbers are those of dm.
    /// </summary>
    public class Constant
    {
        public enum DrawModes
        {
            Edge = ProLandscapeCompanion.Droid.dm.edgeDraw,
            EB_Mode = ProLandscapeCompanion.Droid.dm.edgeEdit
        }
    }
}
