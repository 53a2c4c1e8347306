using System;

namespace RinexTool{
    public partial class Rinex : IDisposable
    {
         /// <summary>
         /// Raw pointer to the native object; it stays null when the allocation returns null.
         /// </summary>
         unsafe CRinex *rinex;

        public unsafe Rinex(){

            CRinex* memory = (CRinex*)Module1.@new(48u);
            try
            {
                // The constructor runs only on a non-null block, and its returned pointer is the
                // one stored.
                rinex = memory != null ? Module1.ConstructRinex(memory) : null;
            }
            catch
            {
                // If construction throws, the raw block is freed here and the exception rethrown,
                // so the allocation does not leak.
                Module1.delete(memory);
                throw;
            }
        }

        #region HELPERS
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Native release happens only on the explicit Dispose path; a call with false
                // frees nothing.
                ReleaseRinex();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion HELPERS
    }

    public partial class Nav : IDisposable
    {
        unsafe CNav* nav;
        public unsafe Nav(){
            // Same allocate, construct, free-on-throw pattern as Rinex, with a 16392-byte block.
            CNav* memory = (CNav*)Module1.@new(16392u);
            try
            {
                nav = memory != null ? Module1.ConstructNav(memory) : null;
            }
            catch
            {
                Module1.delete(memory);
                throw;
            }
        }

        #region HELPERS
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Reached only through Dispose(), not from a finalizer.
                ReleaseNav();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion HELPERS
    }
}
