namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// One-shot flag between a navigation request and the fragment handler: when set, the next
    /// fragment replaces the current one without a back stack entry.
    /// </summary>
    public class FragementStateManager
    {
        private bool bResetStack = false;

        public void ResetStackOnNextNavigation()
        {
            bResetStack = true;
        }

        /// <summary>
        /// Reading the flag clears it, so it applies to one navigation only.
        /// </summary>
        public bool GetResetStatus()
        {
            bool bReset = bResetStack;
            bResetStack = false;
            return bReset;
        }
    }
}
