/*
 * Wraps a connection edit so that transient mode starts on construction and transients are
 * persisted when the object is disposed.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.SDK.Edit;

namespace OpenRoadsQuadri.OpenRoads
{
    [ExcludeFromCodeCoverage]//Excluded cause it's not possible to mock Bentley classes.
    internal class Transaction : ITransaction
    {
        private bool _disposedValue;
        private readonly ConsensusConnectionEdit _con;

        public Transaction(ConsensusConnectionEdit con)
        {
            _con = con;
            // Edits made through ActiveConnection before Dispose therefore happen in transient
            // mode.
            _con.StartTransientMode();
        }

        public ConsensusConnectionEdit ActiveConnection
        {
            get
            {
                return _con;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose a no-op, so PersistTransients runs at most once per
            // instance.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _con.PersistTransients();
                }
                _disposedValue = true;
            }
        }
    }
}
