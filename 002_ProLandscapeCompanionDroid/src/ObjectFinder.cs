/*
 * Wraps the favourites SQLite database in one shared ObjectFinder that opens a new, unpooled
 * connection for each call and closes it when the call ends. When App.appdataDir is unset or the
 * file is absent, the reads return null or false, so callers must handle a missing database.
 * GetObjectData fills the caller's item with size and price, and also stores the matched id,
 * category id and category on the shared instance, so those properties describe the last
 * successful lookup. The three Edit methods share one parameterised update that reports whether a
 * row changed.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace ProPresenter
{
    /// <summary>
    /// One favourite object of the favourites database.
    /// </summary>
    public class FavoriteObjectItem
    {
        public int ObjectID { get; set; }
        /// <summary>
        /// 0 when the row's SymbolID is NULL.
        /// </summary>
        public int SymbolID { get; set; }
        /// <summary>
        /// Read from the CategoryID column; 0 when it is NULL.
        /// </summary>
        public int nCategoryID { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
    }

    /// <summary>
    /// Reads and edits the favourites database (FavoriteObjects.db) that InteractiveDesignController
    /// copies into App.appdataDir from the favourites archive.
    /// Tables: Objects (ObjectID, Name, Category, SubCategory, CategoryID, SymbolID, SymbolName, Price, Size)
    /// and Info (Company, Address1, Address2, City, State, Zip, Phone, Salesperson, Version).
    /// </summary>
    public class ObjectFinder
    {
        /// <summary>
        /// The one shared instance; the constructor is protected, so other code reaches the finder
        /// here or through a subclass.
        /// </summary>
        public static ObjectFinder Instance { get; } = new ObjectFinder();

        /// <summary>
        /// The object last read by GetObjectData.
        /// </summary>
        public int ObjectID { get; private set; }
        /// <summary>
        /// Taken from the matched row's CategoryID column, 0 when it is NULL.
        /// </summary>
        public int ObjectTypeID { get; private set; }
        public string ObjectCategory { get; private set; }

        protected ObjectFinder()
        {
        }

        private static string DatabaseFile
        {
            get { return Path.Combine(App.appdataDir, "FavoriteObjects.db"); }
        }

        /// <summary>
        /// Opens the database, or returns null when there is none.
        /// </summary>
        private static SqliteConnection Open()
        {
            // With no directory set or no file, the method returns null instead of letting SQLite
            // create an empty database on open.
            if (string.IsNullOrEmpty(App.appdataDir) || !File.Exists(DatabaseFile))
            {
                return null;
            }

            // Pooling is off, so disposing the connection at the end of each call closes the file
            // handle instead of keeping it for reuse.
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DatabaseFile, Pooling = false }.ToString());
            connection.Open();
            return connection;
        }

        private static string Text(SqliteDataReader reader, int column)
        {
            // NULL becomes null, and any other value becomes its invariant-culture string; for
            // example, a REAL 12.5 reads as "12.5" whatever the device locale.
            return reader.IsDBNull(column) ? null : System.Convert.ToString(reader.GetValue(column), System.Globalization.CultureInfo.InvariantCulture);
        }

        public List<FavoriteObjectItem> GetFavoriteObjects()
        {
            using (var connection = Open())
            {
                if (connection == null)
                {
                    // A missing database gives null, not an empty list, so callers can tell it
                    // apart from a database that has no objects.
                    return null;
                }

                var list = new List<FavoriteObjectItem>();
                var command = connection.CreateCommand();
                // Rows are read in ObjectID order; a NULL SymbolID or CategoryID reads as 0.
                command.CommandText = "SELECT ObjectID, SymbolID, CategoryID, Name, Category, SubCategory FROM Objects ORDER BY ObjectID";
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(new FavoriteObjectItem
                        {
                            ObjectID = reader.GetInt32(0),
                            SymbolID = reader.IsDBNull(1) ? 0 : reader.GetInt32(1),
                            nCategoryID = reader.IsDBNull(2) ? 0 : reader.GetInt32(2),
                            Name = Text(reader, 3),
                            Category = Text(reader, 4),
                            SubCategory = Text(reader, 5)
                        });
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Fills item with the size and price of the object with this id, or else of the first
        /// object with this name; returns whether one was found.
        /// </summary>
        public bool GetObjectData(ObjectsDataItem item, int objectId, string name)
        {
            using (var connection = Open())
            {
                if (connection == null)
                {
                    return false;
                }

                var command = connection.CreateCommand();
                // Either an id or a name match is accepted. "ObjectID = $id" is 1 for the id match
                // and 0 for name-only rows, so sorting it descending puts the id match first; id 7
                // with no such row and name Maple returns a row named Maple.
                command.CommandText = "SELECT ObjectID, CategoryID, Category, Size, Price FROM Objects WHERE ObjectID = $id OR Name = $name ORDER BY ObjectID = $id DESC LIMIT 1";
                command.Parameters.AddWithValue("$id", objectId);
                // A null name is sent as an empty string, which matches only rows whose Name is
                // empty.
                command.Parameters.AddWithValue("$name", name ?? "");
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return false;
                    }

                    // Id, category id and category are written to this shared instance, not to
                    // item, and only a successful read changes them.
                    ObjectID = reader.GetInt32(0);
                    ObjectTypeID = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
                    ObjectCategory = Text(reader, 2);
                    item.Size = Text(reader, 3);
                    item.Price = Text(reader, 4);
                    return true;
                }
            }
        }

        public bool GetInfoData(InfoDataItem item)
        {
            using (var connection = Open())
            {
                if (connection == null)
                {
                    return false;
                }

                var command = connection.CreateCommand();
                // Only the first Info row is read; an empty table returns false and leaves item
                // unchanged.
                command.CommandText = "SELECT Company, Address1, Address2, City, State, Zip, Phone, Salesperson, Version FROM Info LIMIT 1";
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return false;
                    }

                    item.Company = Text(reader, 0);
                    item.Address1 = Text(reader, 1);
                    item.Address2 = Text(reader, 2);
                    item.City = Text(reader, 3);
                    item.State = Text(reader, 4);
                    item.Zip = Text(reader, 5);
                    item.Phone = Text(reader, 6);
                    item.Salesperson = Text(reader, 7);
                    item.Version = Text(reader, 8);
                    return true;
                }
            }
        }

        public bool EditSymbolID(int objectId, string symbolName, int symbolId)
        {
            // A null symbol name is stored as an empty string; passing it as symbolName makes
            // Update bind $name.
            return Update("UPDATE Objects SET SymbolID = $value, SymbolName = $name WHERE ObjectID = $id", objectId, symbolId, symbolName ?? "");
        }

        public bool EditPrice(int objectId, string name, string price)
        {
            // The row is chosen by id, and a null price is stored as an empty string.
            return Update("UPDATE Objects SET Price = $value WHERE ObjectID = $id", objectId, price);
        }

        public bool EditSize(int objectId, string name, string size)
        {
            return Update("UPDATE Objects SET Size = $value WHERE ObjectID = $id", objectId, size);
        }

        /// <summary>
        /// Runs an update of one object; returns whether a row changed.
        /// </summary>
        private static bool Update(string sql, int objectId, object value, string symbolName = null)
        {
            using (var connection = Open())
            {
                if (connection == null)
                {
                    return false;
                }

                var command = connection.CreateCommand();
                command.CommandText = sql;
                command.Parameters.AddWithValue("$id", objectId);
                // A null value is bound as an empty string; $name is bound only when a symbol name
                // is passed, which only EditSymbolID does.
                command.Parameters.AddWithValue("$value", value ?? "");
                if (symbolName != null)
                {
                    command.Parameters.AddWithValue("$name", symbolName);
                }
                // Returns true when at least one row changed, so an id with no row gives false.
                return command.ExecuteNonQuery() > 0;
            }
        }
    }
}

namespace Mapping.cs
{
    /// <summary>
    /// The same object finder, reached under the name the quote code uses.
    /// </summary>
    public class ObjectFinder : ProPresenter.ObjectFinder
    {
    }
}
