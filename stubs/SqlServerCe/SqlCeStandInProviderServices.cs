// Stand-in for SQL Server Compact 4.0, which is Windows-only native code. Registered in each
// program's App.config under the invariant name System.Data.SqlServerCe.4.0, it keeps the database
// in a SQLite file (System.Data.SQLite over Debian's libsqlite3): System.Data.SQLite.EF6 generates
// the query and update SQL, and this class adds what EF's initializers need and that provider
// lacks (database exists / create / delete and the creation script), as SQL Server Compact does
// it where the programs rely on it: text compares ignoring case, foreign keys are enforced.
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace SqlServerCeStandIn
{
    public sealed class SqlCeStandInProviderServices : DbProviderServices
    {
        public static readonly SqlCeStandInProviderServices Instance = new SqlCeStandInProviderServices();

        private const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private static readonly Assembly sqliteEf6 = typeof(SQLiteProviderFactory).Assembly;
        private static readonly DbProviderServices sqlite = (DbProviderServices)sqliteEf6
            .GetType("System.Data.SQLite.EF6.SQLiteProviderServices").GetField("Instance", Internal).GetValue(null);

        static SqlCeStandInProviderServices()
        {
            SQLiteFunction.RegisterFunction(typeof(CharIndexFunction));
            SQLiteConnection.Changed += (sender, e) =>
            {
                var connection = sender as SQLiteConnection;
                if (e.EventType == SQLiteConnectionEventType.Opened && connection != null)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "PRAGMA foreign_keys = ON";
                        command.ExecuteNonQuery();
                    }
                }
            };
        }

        private SqlCeStandInProviderServices()
        {
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand command = sqlite.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            // The generated SQL asks for a function that plain SQLite calls changes().
            command.CommandText = command.CommandText.Replace("last_rows_affected()", "changes()");
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "4.0";
        }

        /// <summary>
        /// The SQLite provider's own manifest, built around its constructor (which calls a method
        /// that this System.Data.SQLite lacks), with the store type "image" added as a blob.
        /// </summary>
        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            Type type = sqliteEf6.GetType("System.Data.SQLite.EF6.SQLiteProviderManifest");
            var document = new XmlDocument();
            document.Load(sqliteEf6.GetManifestResourceStream("System.Data.SQLite.SQLiteProviderServices.ProviderManifest.xml"));
            XmlNode blob = document.DocumentElement.SelectSingleNode("//*[local-name()='Type'][@Name='blob']");
            XmlElement image = (XmlElement)blob.CloneNode(true);
            image.SetAttribute("Name", "image");
            blob.ParentNode.AppendChild(image);

            object manifest = FormatterServices.GetUninitializedObject(type);
            typeof(DbXmlEnabledProviderManifest).GetConstructor(Internal, null, new[] { typeof(XmlReader) }, null)
                .Invoke(manifest, new object[] { new XmlNodeReader(document) });
            type.GetMethod("SetFromOptions", Internal).Invoke(manifest, new object[] { null });
            return (DbProviderManifest)manifest;
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return Convert.ToInt64(Execute(connection, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'", c => c.ExecuteScalar())) > 0;
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            Execute(connection, DbCreateDatabaseScript(null, storeItemCollection), c => c.ExecuteNonQuery());
        }

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var drop = new StringBuilder("PRAGMA foreign_keys = OFF;");
            Execute(connection, "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'", c =>
            {
                using (DbDataReader reader = c.ExecuteReader())
                    while (reader.Read())
                        drop.AppendFormat(" DROP TABLE [{0}];", reader.GetString(0));
                return 0;
            });
            Execute(connection, drop.Append(" PRAGMA foreign_keys = ON;").ToString(), c => c.ExecuteNonQuery());
        }

        /// <summary>
        /// One CREATE TABLE per entity set: an identity key becomes INTEGER PRIMARY KEY (so that
        /// last_insert_rowid() returns it), text columns compare with COLLATE NOCASE, and each
        /// association with a referential constraint becomes a FOREIGN KEY.
        /// </summary>
        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            var script = new StringBuilder();
            EntityContainer container = storeItemCollection.GetItems<EntityContainer>().Single();
            var constraints = container.BaseEntitySets.OfType<AssociationSet>()
                .Where(a => a.ElementType.ReferentialConstraints.Count == 1).ToList();
            foreach (EntitySet set in container.BaseEntitySets.OfType<EntitySet>())
            {
                var lines = set.ElementType.Properties.Select(p =>
                {
                    bool identity = set.ElementType.KeyMembers.Count == 1 && p.IsStoreGeneratedIdentity;
                    if (identity)
                        return string.Format("[{0}] INTEGER PRIMARY KEY", p.Name);
                    string length = p.MaxLength.HasValue && !p.IsMaxLength ? string.Format("({0})", p.MaxLength) : string.Empty;
                    return string.Format("[{0}] {1}{2}{3}{4}", p.Name, p.TypeName, length,
                        p.Nullable ? string.Empty : " NOT NULL",
                        p.PrimitiveType.PrimitiveTypeKind == PrimitiveTypeKind.String ? " COLLATE NOCASE" : string.Empty);
                }).ToList();
                if (!set.ElementType.KeyProperties.Any(p => p.IsStoreGeneratedIdentity) || set.ElementType.KeyMembers.Count > 1)
                    lines.Add(string.Format("PRIMARY KEY ({0})", Columns(set.ElementType.KeyProperties)));
                foreach (AssociationSet association in constraints)
                {
                    ReferentialConstraint constraint = association.ElementType.ReferentialConstraints[0];
                    if (association.AssociationSetEnds[constraint.ToRole.Name].EntitySet != set)
                        continue;
                    EntitySet principal = association.AssociationSetEnds[constraint.FromRole.Name].EntitySet;
                    lines.Add(string.Format("FOREIGN KEY ({0}) REFERENCES [{1}] ({2}){3}",
                        Columns(constraint.ToProperties), principal.Table ?? principal.Name, Columns(constraint.FromProperties),
                        constraint.FromRole.DeleteBehavior == OperationAction.Cascade ? " ON DELETE CASCADE" : string.Empty));
                }
                script.AppendFormat("CREATE TABLE [{0}] (\n    {1}\n);\n", set.Table ?? set.Name, string.Join(",\n    ", lines));
            }
            return script.ToString();
        }

        private static string Columns(System.Collections.Generic.IEnumerable<EdmProperty> properties)
        {
            return string.Join(", ", properties.Select(p => "[" + p.Name + "]"));
        }

        private static T Execute<T>(DbConnection connection, string sql, Func<DbCommand, T> run)
        {
            bool open = connection.State != ConnectionState.Open;
            if (open)
                connection.Open();
            try
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    return run(command);
                }
            }
            finally
            {
                if (open)
                    connection.Close();
            }
        }
    }

    /// <summary>
    /// CHARINDEX(search, text), which the generated SQL uses for IndexOf, StartsWith and Contains:
    /// the 1-based position of search in text, 0 when absent, ignoring case as SQL Server Compact
    /// does.
    /// </summary>
    [SQLiteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class CharIndexFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull || args[1] is DBNull)
                return DBNull.Value;
            return Convert.ToString(args[1]).IndexOf(Convert.ToString(args[0]), StringComparison.OrdinalIgnoreCase) + 1;
        }
    }
}
