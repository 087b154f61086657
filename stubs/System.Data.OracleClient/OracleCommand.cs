// Stand-in for the framework's System.Data.OracleClient (the INTEX Oracle database can't be had here):
// a command holds its SQL and its :name parameters until OracleDataAdapter runs it on SQLite.
using System.Collections.Generic;

namespace System.Data.OracleClient
{
    /// <summary>
    /// Only NVarChar exists here; the framework's OracleType defines many more.
    /// </summary>
    public enum OracleType
    {
        NVarChar
    }

    public sealed class OracleParameter
    {
        public OracleParameter(string name, OracleType oracleType)
        {
            ParameterName = name;
            OracleType = oracleType;
        }

        public string ParameterName { get; set; }
        public OracleType OracleType { get; set; }
        public object Value { get; set; }
    }

    public sealed class OracleParameterCollection : List<OracleParameter>
    {
        public OracleParameter Add(string parameterName, OracleType dataType)
        {
            OracleParameter parameter = new OracleParameter(parameterName, dataType);
            Add(parameter);
            return parameter;
        }
    }

    public sealed class OracleCommand
    {
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public string CommandText { get; set; }
        public OracleConnection Connection { get; set; }
        public OracleParameterCollection Parameters { get { return parameters; } }
    }
}
