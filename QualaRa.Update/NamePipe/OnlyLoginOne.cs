namespace QualaRa.Update.NamePipe
{
    /// <summary>
    /// Single-instance check of the updater, apart from the main program's.
    /// </summary>
    public static class OnlyLoginOne
    {
        public static bool CheckCanLogin()
        {
            return QualaRa.Common.NamePipe.OnlyLoginOne.CheckCanLogin();
        }
    }
}
