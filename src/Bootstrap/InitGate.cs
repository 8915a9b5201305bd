namespace Bootstrap
{
    public static class InitGate
    {
        /// <summary>
        /// The start-up hook the classes call before they run; this build has nothing to prepare.
        /// </summary>
        public static void WarmUp()
        {
        }
    }
}
