namespace Obrotro.EngineUI.App
{
    /// <summary>
    /// Result code of the CCM SDK functions (NativeMethods): 0 is success, any other value a
    /// failure code, logged as its number.
    /// </summary>
    internal enum CCMResult
    {
        CCM_SUCCESS = 0,
    }
}
