// Stand-in for the Bmob cloud database plug-in (cn.bmob.*): tables kept in memory, a row per objectId,
// seeded from bmob-tables.json beside the program or from the file that BMOB_TABLES names.
// Callbacks run before the call returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using cn.bmob.exception;
using cn.bmob.http;
using cn.bmob.io;
using cn.bmob.response;
using UnityEngine;

namespace cn.bmob.exception
{
    public class BmobException : Exception
    {
        public BmobException(string message) : base(message) { }
    }
}

namespace cn.bmob.http
{
    public delegate void BmobCallback<T>(T response, BmobException exception);
}

namespace cn.bmob.io
{
    public class BmobInt
    {
        int value;
        public int Get() { return value; }
        public static implicit operator BmobInt(int value) { return new BmobInt { value = value }; }
    }

    public class BmobBoolean
    {
        internal bool value;
        public bool Get() { return value; }
    }

    public class BmobInput
    {
        // Values read from the JSON file come as JSON elements, whose text is their value.
        internal Dictionary<string, object> row;
        public BmobBoolean getBoolean(string column) { return row.ContainsKey(column) ? new BmobBoolean { value = bool.Parse(row[column].ToString()) } : null; }
        public BmobInt getInt(string column) { return row.ContainsKey(column) ? (BmobInt)int.Parse(row[column].ToString()) : null; }
        public string getString(string column) { return row.ContainsKey(column) ? row[column].ToString() : null; }
    }

    public class BmobOutput
    {
        internal Dictionary<string, object> columns = new Dictionary<string, object>();

        // Null values are left out, so an update changes only the columns that are set.
        public void Put(string column, object value)
        {
            if (value is BmobInt) value = ((BmobInt)value).Get();
            if (value is BmobBoolean) value = ((BmobBoolean)value).Get();
            if (value != null) columns[column] = value;
        }
    }

    public class BmobTable
    {
        public string objectId, createdAt, updatedAt;
        public virtual string table { get { return GetType().Name; } }

        public virtual void readFields(BmobInput input)
        {
            objectId = input.getString("objectId");
            createdAt = input.getString("createdAt");
            updatedAt = input.getString("updatedAt");
        }
        public virtual void write(BmobOutput output, bool all) { }
    }
}

namespace cn.bmob.response
{
    public class QueryCallbackData<T>
    {
        public List<T> results;
    }

    public class CreateCallbackData
    {
        public string objectId, createdAt;
    }

    public class UpdateCallbackData
    {
        public string updatedAt;
    }
}

namespace cn.bmob.api
{
    public class BmobQuery
    {
        internal Dictionary<string, object> equal = new Dictionary<string, object>();
        /// <summary>
        /// The Bmob service offers many query conditions; this stub has only equality, checked by
        /// comparing each value's text.
        /// </summary>
        public void WhereEqualTo(string column, object value) { equal[column] = value; }
    }

    public class BmobUnity : MonoBehaviour
    {
        // table -> objectId -> column -> value, shared by every caller as a cloud is.
        static Dictionary<string, Dictionary<string, Dictionary<string, object>>> tables;

        static Dictionary<string, Dictionary<string, object>> Table(string name)
        {
            if (tables == null)
            {
                string path = Environment.GetEnvironmentVariable("BMOB_TABLES") ?? Path.Combine(AppContext.BaseDirectory, "bmob-tables.json");
                tables = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, Dictionary<string, object>>>>(File.ReadAllText(path));
            }
            if (!tables.ContainsKey(name)) tables[name] = new Dictionary<string, Dictionary<string, object>>();
            return tables[name];
        }

        static T Read<T>(string objectId, Dictionary<string, object> row) where T : BmobTable, new()
        {
            T data = new T();
            data.readFields(new BmobInput { row = new Dictionary<string, object>(row) { ["objectId"] = objectId } });
            return data;
        }

        static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }

        public void Get<T>(string table, string objectId, BmobCallback<T> callback) where T : BmobTable, new()
        {
            Dictionary<string, object> row;
            if (Table(table).TryGetValue(objectId, out row)) callback(Read<T>(objectId, row), null);
            else callback(null, new BmobException("object not found for " + objectId));
        }

        public void Find<T>(string table, BmobQuery query, BmobCallback<QueryCallbackData<T>> callback) where T : BmobTable, new()
        {
            List<T> results = Table(table)
                .Where(r => query.equal.All(q => r.Value.ContainsKey(q.Key) && r.Value[q.Key].ToString() == q.Value.ToString()))
                .Select(r => Read<T>(r.Key, r.Value)).ToList();
            callback(new QueryCallbackData<T> { results = results }, null);
        }

        public void Create(string table, BmobTable data, BmobCallback<CreateCallbackData> callback)
        {
            BmobOutput output = new BmobOutput();
            data.write(output, true);
            // The service assigns objectId, createdAt and updatedAt itself; here the id is the
            // first ten hex digits of a new GUID and both times come from this machine's local
            // clock.
            string objectId = Guid.NewGuid().ToString("N").Substring(0, 10), now = Now();
            output.columns["createdAt"] = output.columns["updatedAt"] = now;
            Table(table)[objectId] = output.columns;
            callback(new CreateCallbackData { objectId = objectId, createdAt = now }, null);
        }

        public void Update(string table, string objectId, BmobTable data, BmobCallback<UpdateCallbackData> callback)
        {
            Dictionary<string, object> row;
            if (!Table(table).TryGetValue(objectId, out row))
            {
                callback(null, new BmobException("object not found for " + objectId));
                return;
            }
            BmobOutput output = new BmobOutput();
            data.write(output, false);
            foreach (var c in output.columns) row[c.Key] = c.Value;
            string now = Now();
            row["updatedAt"] = now;
            callback(new UpdateCallbackData { updatedAt = now }, null);
        }
    }
}
