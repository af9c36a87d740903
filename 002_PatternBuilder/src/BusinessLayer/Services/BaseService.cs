/*
 * Gives services a dispose flag, a DataContext created on demand, and a helper that packs
 * definition ids into a table-valued SQL parameter. The generic subclass adds default create,
 * read, update and delete members for derived services to override, plus a guard that throws once
 * the service is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PatternBuilder.Storage.MsSqlStorage;

namespace PatternBuilder.BusinessLayer.Services
{
    public abstract class BaseService : IDisposable
    {
        #region Protected Fields

        protected static object lock_object = new object();
        protected bool isDisposed;

        #endregion

        private readonly bool _objectTrackingEnabled;
        private readonly bool _initialized;

        protected BaseService(bool objectTrackingEnabled = true)
        {
            _objectTrackingEnabled = objectTrackingEnabled;
            _initialized = true;
        }

        private DataContext _db;

        protected DataContext DataContext
        {
            get
            {
                if (_db == null)
                {
                    // Created on first use and then reused for the rest of this service instance's
                    // life.
                    _db = new DataContext();
                }

                return _db;
            }
        }

        /// <summary>
        /// Builds a DataTable with columns Id, DefinitionId and ResultStatus in that order; each id
        /// becomes one row with Id set to Guid.Empty and ResultStatus left as DBNull, so two ids
        /// give two rows, duplicates give duplicate rows and an empty list gives an empty table.
        /// Structured with TypeName makes SQL Server read it as a table of that user-defined type,
        /// so the columns must match that type.
        /// </summary>
        protected SqlParameter GetDefinitionIdParam(List<Guid> definitionIds)
        {
            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn("Id", typeof(Guid)));
            table.Columns.Add(new DataColumn("DefinitionId", typeof(Guid)));
            table.Columns.Add(new DataColumn("ResultStatus", typeof(int)));
            foreach (var definitionId in definitionIds)
            {
                var row = table.NewRow();
                row["DefinitionId"] = definitionId;
                row["Id"] = Guid.Empty;
                table.Rows.Add(row);
            }
            return new SqlParameter("resultIdParam", table)
                { SqlDbType = SqlDbType.Structured, TypeName = "ResultDefinitionDefinitionIdUDT" };
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call returns at once, so repeated Dispose calls are harmless; overrides can
        /// release their own resources before or after calling this.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (isDisposed) return;

            isDisposed = true;
        }
    }

    public abstract class BaseService<TBusinessType, TKey> : BaseService, IBaseService<TBusinessType, TKey>
        where TBusinessType : class, new()
    {
        #region Constructors

        protected BaseService(bool objectTrackingEnabled)
            : base(objectTrackingEnabled)
        { }

        #endregion Constructors

        /// <summary>
        /// Ignores the id and returns a new instance from the parameterless constructor, which the
        /// new() constraint guarantees.
        /// </summary>
        public virtual TBusinessType GetById(TKey id)
        {
            return CreateEntity(id);
        }

        public virtual void Update(TBusinessType data)
        {
        }

        public virtual void Delete(Guid[] ids)
        {
        }

        /// <summary>
        /// Returns default(TKey), for example Guid.Empty when TKey is Guid or null for a reference
        /// type, unless a derived service overrides it.
        /// </summary>
        public virtual TKey Add(TBusinessType data)
        {
            return default(TKey);
        }

        private TBusinessType CreateEntity<T>(T id)
        {
            return new TBusinessType();
        }

        private NameContext GetNameContext()
        {
            return null;
        }

        /// <summary>
        /// Derived members call this first so that use after Dispose fails with
        /// ObjectDisposedException carrying the runtime type name.
        /// </summary>
        protected void CheckDisposable()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }
        }

        protected const string AccessDeniedMessage = "You have no access for the action";

        /// <summary>
        /// Holds a name, a value, a member type and a reflected member, each set and read through
        /// its own method pair with no checks.
        /// </summary>
        private sealed class NameContext
        {
            private string _name;
            private string _value;
            private Type _memberType;
            private System.Reflection.MemberInfo _member;

            public string GetName()
            {
                return _name;
            }

            public void SetName(string name)
            {
                _name = name;
            }

            public string GetValue()
            {
                return _value;
            }

            public void SetValue(string value)
            {
                _value = value;
            }

            public Type GetMemberType()
            {
                return _memberType;
            }

            public void SetMemberType(Type memberType)
            {
                _memberType = memberType;
            }

            public System.Reflection.MemberInfo GetMember()
            {
                return _member;
            }

            public void SetMember(System.Reflection.MemberInfo member)
            {
                _member = member;
            }
        }
    }
}
