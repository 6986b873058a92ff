/*
 * Wraps Mono.Data.Sqlite connections, with one DbAccess per type key kept in the static
 * _instanceTable. GetInstance opens a connection on demand. The helpers build SQL text with
 * @column placeholders and pass the values as SqliteParameters. Every non-query path closes the
 * connection when it finishes, so callers fetch the object through GetInstance before each
 * operation, which reopens the connection whenever dbConnection has become null. ExecuteQuery
 * leaves the connection open so the reader it returns stays usable.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
public class DbAccess
{
    public static Dictionary<string, DbAccess> _instanceTable = new Dictionary<string, DbAccess>();

    private SqliteConnection dbConnection;
	private SqliteCommand queryCommand;

    private DbAccess(string dbPath)
    {
        OpenDB(dbPath);
    }

    public static DbAccess GetInstance(string dbPath, string type)
    {
        // A cached entry is replaced when it is missing, null, or its connection is closed or
        // failed to open. The dbPath of an existing entry is not compared, so the first path used
        // for a type is kept while its connection stays open.
        if (!_instanceTable.ContainsKey(type) || _instanceTable[type] == null || _instanceTable[type].dbConnection == null)
            _instanceTable[type] = new DbAccess(dbPath);
        return _instanceTable[type];
    }

    public void OpenDB(string dbPath)
    {
        try
        {
            string connectionString = "Data Source=" + dbPath.ToString();
            dbConnection = new SqliteConnection(connectionString);
            dbConnection.Open();
            dbConnection.DefaultTimeout = 1;
        }
        catch (Exception e)
        {
            // A failed open leaves dbConnection null rather than throwing, so GetInstance tries
            // again on its next call.
            if (dbConnection != null)
                dbConnection.Dispose();
            dbConnection = null;
        }
    }

    public static void Clear()
    {
        if (_instanceTable != null && _instanceTable.Count > 0)
        {
            foreach (var key in _instanceTable.Keys)
            {
                if (_instanceTable.ContainsKey(key) && _instanceTable[key] != null)
                {
                    _instanceTable[key].CloseSqlConnection();
                }
            }
            // Connections are closed while the keys are enumerated, and only afterwards is the
            // table swapped for a new empty one, so no entry is removed during the enumeration.
            _instanceTable = new Dictionary<string, DbAccess>();
        }
    }

    public static void Clear(string connType)
    {
        if (_instanceTable.ContainsKey(connType) && _instanceTable[connType] != null)
        {
            // The entry stays in the table with a null connection, which makes the next
            // GetInstance for this type build a fresh DbAccess.
            _instanceTable[connType].CloseSqlConnection();
        }
    }

    public void CloseSqlConnection()
    {
        if (queryCommand != null)
            queryCommand.Dispose();
        queryCommand = null;

        if (dbConnection != null)
            dbConnection.Close();
        dbConnection = null;
    }

    public SqliteTransaction BeginTransaction()
    {
        return dbConnection.BeginTransaction();
    }

    public SqliteDataReader ExecuteQuery(string sqlQuery)
    {
        queryCommand = new SqliteCommand(dbConnection);
        queryCommand.CommandText = sqlQuery;
        // The command is kept in queryCommand and the connection stays open; the caller reads the
        // reader, then calls CloseSqlConnection or Clear to release both.
        return queryCommand.ExecuteReader();
    }

    public int ExecuteNonQuery(string sqlQuery, SqliteParameter[] parameters = null)
    {
        queryCommand = new SqliteCommand(dbConnection);
        var res = 1;
        try
        {
            queryCommand.CommandText = sqlQuery;
            if (parameters != null)
                queryCommand.Parameters.AddRange(parameters);
            queryCommand.ExecuteNonQuery();
        }
        catch (Exception e)
        {
            // Any failure is reported as 0 instead of an exception; success returns 1, not a row
            // count.
            res = 0;
        }
        finally
        {
            // This runs on success and on failure alike, so after any call here the object has no
            // open connection until GetInstance makes a new one.
            CloseSqlConnection();
        }

        return res;
    }

    public int ReplaceSpecific(string tableName, string[] cols, string[] values)
    {
        if (cols.Length != values.Length)
        {
            throw new SqliteException("columns.Length != values.Length");
        }

        string[] parametesArr = new string[cols.Length];
        string[] parametesPlaceHolderArr = new string[cols.Length];
        SqliteParameter[] sqlParameters = new SqliteParameter[cols.Length];
        for (int i = 0; i < cols.Length; i++)
        {
            parametesPlaceHolderArr[i] = "@" + cols[i];
            parametesArr[i] = cols[i] + '=' + parametesPlaceHolderArr[i];
            sqlParameters[i] = new SqliteParameter(parametesPlaceHolderArr[i], values[i]);
        }

        string columnsStr = string.Join(", ", cols);
        string placeholersStr = string.Join(", ", parametesPlaceHolderArr);

        // Example: table t with cols {"id","name"} gives REPLACE INTO t(id, name) VALUES (@id,
        // @name), with each placeholder bound to the value at the same index.
        string sqlQuery = "REPLACE INTO " + tableName + "(" + columnsStr+ ") VALUES (" + placeholersStr + ")";

        return ExecuteNonQuery(sqlQuery, sqlParameters);
    }

    public int UpdateIntoSpecific(string tableName, string[] cols, string[] values, string condition = "")
    {
        if (cols.Length != values.Length)
        {
            throw new SqliteException("columns.Length != values.Length");
        }

        string[] parametesArr = new string[cols.Length];
        string[] parametesPlaceHolderArr = new string[cols.Length];
        SqliteParameter[] sqlParameters = new SqliteParameter[cols.Length];

        for (int i = 0; i < cols.Length; i++)
        {
            parametesPlaceHolderArr[i] = "@" + cols[i];
            parametesArr[i] = cols[i] + '=' + parametesPlaceHolderArr[i];
            sqlParameters[i] = new SqliteParameter(parametesPlaceHolderArr[i], values[i]);
        }
        
        string sqlQuery = "UPDATE " + tableName + " SET " + string.Join(", ", parametesArr);
        
        // With the default empty condition no WHERE clause is added, and every row of the table is
        // updated.
        if(condition != string.Empty)
            sqlQuery += " WHERE " + condition;

        return ExecuteNonQuery(sqlQuery, sqlParameters);
    }

    public int InsertIntoSpecific(string tableName, string[] cols, string[] values)
    {
        if (cols.Length != values.Length)
        {
            throw new SqliteException("columns.Length != values.Length");
        }

        string columnsStr = string.Join(", ", cols);
        string[] parametesPlaceHolderArr = new string[cols.Length];
        SqliteParameter[] sqlParameters = new SqliteParameter[cols.Length];
        for (int i = 0; i < cols.Length; i++)
        {
            parametesPlaceHolderArr[i] = "@" + cols[i];
            sqlParameters[i] = new SqliteParameter(parametesPlaceHolderArr[i], values[i]);
        }

        string placeholersStr = string.Join(", ", parametesPlaceHolderArr);
        string sqlQuery = "INSERT INTO " + tableName + "(" + columnsStr + ") VALUES (" + placeholersStr + ")";
     
        return ExecuteNonQuery(sqlQuery, sqlParameters);
    }

    public int InsertBulk(string tableName, string[] cols, List<string[]> values)
    {
        int res = 1;

        int rowsToInsert = values.Count;
        int colsNum = cols.Length;

        // An empty list returns 1 without touching the connection, which therefore stays open.
        if (rowsToInsert <= 0)
            return res;

        string[] parametesPlaceHolderArr = new string[colsNum];
        for (int i = 0; i < colsNum; i++)
        {
            parametesPlaceHolderArr[i] = "@" + cols[i];
        }
        string sqlQuery = "INSERT INTO " + tableName + "(" + string.Join(", ", cols) + ") VALUES (" + string.Join(", ", parametesPlaceHolderArr) + ")";

		SqliteCommand command =  new SqliteCommand(dbConnection);
		SqliteParameter[] sqlParameters = new SqliteParameter[colsNum];
		
        using (SqliteTransaction transaction = dbConnection.BeginTransaction())
        {
	        try
	        {
	            for (int i = 0; i < rowsToInsert; i++)
	            {
	                for (int j = 0; j < colsNum; j++)
	                {
			            sqlParameters[j] = new SqliteParameter(parametesPlaceHolderArr[j], values[i][j]);
			        }
			        
			       	command.CommandText = sqlQuery;
			        // The same command and parameter array are reused for every row. Clearing the
			        // parameters after each insert keeps the next row from adding a second set
			        // with the same names. Each row needs at least as many values as there are
			        // columns.
			        command.Parameters.AddRange(sqlParameters);
					command.ExecuteNonQuery();
					command.Parameters.Clear();
	            }
	        }
	        catch (Exception e) 
	        {
	            res = 0;
	        } 
	        finally 
	        {
                // Commit runs even after an exception, so rows inserted before the failing one are
                // kept while the method returns 0.
                transaction.Commit();
            }
        }
        CloseSqlConnection();

        return res;
    }

    public int DeleteSpecific(string tableName, string condition)
    {
        string sqlQuery = "DELETE FROM " + tableName + " WHERE " + condition;

        return ExecuteNonQuery(sqlQuery, null);
    }

    public int DeleteAll(string tableName)
    {
        string sqlQuery = "DELETE FROM " + tableName;

        return ExecuteNonQuery(sqlQuery, null);
    }

    public int CreateTable(string name, string[] col, string[] colType)
    {
        if (col.Length != colType.Length)
        {
            throw new SqliteException("columns.Length != colType.Length");
        }
        // col[0] is read without a guard, so at least one column is required. Example: name t, col
        // {"id","v"} and colType {"INTEGER","TEXT"} give CREATE TABLE t (id INTEGER, v TEXT).
        string query = "CREATE TABLE " + name + " (" + col[0] + " " + colType[0];
        for (int i = 1; i < col.Length; ++i)
        {
            query += ", " + col[i] + " " + colType[i];
        }
        query += ")";
        return ExecuteNonQuery(query, null);
    }

}
