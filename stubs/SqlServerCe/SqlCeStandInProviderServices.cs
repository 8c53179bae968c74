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

        private static readonly DbProviderServices sqlite = (DbProviderServices)SqlCeStandInProviderManifest.SqliteEf6
            .GetType("System.Data.SQLite.EF6.SQLiteProviderServices").GetField("Instance", SqlCeStandInProviderManifest.Internal).GetValue(null);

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
            DbProviderManifest manifest = ((SqlCeStandInProviderManifest)providerManifest).Sqlite;
            DbCommand command = sqlite.CreateCommandDefinition(manifest, commandTree).CreateCommand();
            // The generated SQL asks for a function that plain SQLite calls changes().
            command.CommandText = command.CommandText.Replace("last_rows_affected()", "changes()");
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "4.0";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new SqlCeStandInProviderManifest();
        }

        /// <summary>
        /// A file that exists but holds no table counts as no database here, whereas SQL Server
        /// Compact asks whether the database file itself exists.
        /// </summary>
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return Convert.ToInt64(Execute(connection, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'", c => c.ExecuteScalar())) > 0;
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            Execute(connection, DbCreateDatabaseScript(null, storeItemCollection), c => c.ExecuteNonQuery());
        }

        /// <summary>
        /// Drops every user table with foreign keys switched off, so the order of the drops does
        /// not matter, and leaves the SQLite file in place; SQL Server Compact deletes the database
        /// file instead.
        /// </summary>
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
                    bool text = p.PrimitiveType.PrimitiveTypeKind == PrimitiveTypeKind.String;
                    return string.Format("[{0}] {1}{2}{3}{4}", p.Name, p.TypeName,
                        text && p.MaxLength.HasValue ? string.Format("({0})", p.MaxLength) : string.Empty,
                        p.Nullable ? string.Empty : " NOT NULL", text ? " COLLATE NOCASE" : string.Empty);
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
    /// The SQLite provider's store types with "image" added as a blob. The SQLite provider's own
    /// manifest, which its SQL generation needs, is built around its constructor (that calls a
    /// method this System.Data.SQLite lacks) and answers for every other type.
    /// </summary>
    public sealed class SqlCeStandInProviderManifest : DbXmlEnabledProviderManifest
    {
        internal const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        internal static readonly Assembly SqliteEf6 = typeof(SQLiteProviderFactory).Assembly;

        internal readonly DbProviderManifest Sqlite;

        public SqlCeStandInProviderManifest()
            : base(Types(true))
        {
            Type type = SqliteEf6.GetType("System.Data.SQLite.EF6.SQLiteProviderManifest");
            Sqlite = (DbProviderManifest)FormatterServices.GetUninitializedObject(type);
            typeof(DbXmlEnabledProviderManifest).GetConstructor(Internal, null, new[] { typeof(XmlReader) }, null)
                .Invoke(Sqlite, new object[] { Types(false) });
            type.GetMethod("SetFromOptions", Internal).Invoke(Sqlite, new object[] { null });
        }

        private static XmlReader Types(bool withImage)
        {
            var document = new XmlDocument();
            document.Load(SqliteEf6.GetManifestResourceStream("System.Data.SQLite.SQLiteProviderServices.ProviderManifest.xml"));
            if (withImage)
            {
                XmlNode blob = document.SelectSingleNode("//*[local-name()='Type'][@Name='blob']");
                var image = (XmlElement)blob.CloneNode(true);
                image.SetAttribute("Name", "image");
                blob.ParentNode.AppendChild(image);
            }
            return new XmlNodeReader(document);
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            return Sqlite.GetInformation(informationType);
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            if (storeType.EdmType.Name == "image")
                return TypeUsage.CreateBinaryTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Binary), false);
            return Sqlite.GetEdmType(storeType);
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            TypeUsage storeType = Sqlite.GetStoreType(edmType);
            return TypeUsage.Create(StoreTypeNameToStorePrimitiveType[storeType.EdmType.Name], storeType.Facets);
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
