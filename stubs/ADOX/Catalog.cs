// Stand-in for the ADOX COM type library (Microsoft ADO Ext. for DDL and Security): only the
// Catalog.Create call that Program's -createMDB makes. There is no Jet engine and no COM on this
// machine, so no database can be created here.
using System;

namespace ADOX
{
    /// <summary>
    /// Stands in for ADOX.Catalog, which creates an Access database through the Jet engine.
    /// </summary>
    public class Catalog
    {
        /// <summary>
        /// Always throws: creating a database needs the Jet OLE DB provider, which is not here.
        /// </summary>
        public object Create(string connectString)
        {
            throw new NotSupportedException("ADOX stand-in: no Jet engine is installed here, so no database can be created.");
        }
    }
}
