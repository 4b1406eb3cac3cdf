namespace JALLATIX.CU.OCX
{
    /// <summary>
    /// Hands out the sessions' player windows. A window is closed with its session and never comes
    /// back, so each call makes a new one; call it on the UI thread, which then owns the window.
    /// </summary>
    public class OcxPool
    {
        public PoolItem GetObject()
        {
            return new PoolItem(new frmOCX());
        }
    }

    public class PoolItem
    {
        public PoolItem(frmOCX resource)
        {
            InternalResource = resource;
        }

        public frmOCX InternalResource { get; private set; }
    }
}
