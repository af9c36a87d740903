using System;

namespace PatternBuilder.BusinessLayer.Services
{
    /// <summary>
    /// Read and write operations of a service over one kind of stored item.
    /// </summary>
    public interface IBaseService<TBusinessType, TKey> : IDisposable
        where TBusinessType : class, new()
    {
        TBusinessType GetById(TKey id);

        void Update(TBusinessType data);

        /// <summary>
        /// Delete always takes Guid ids, whatever TKey is.
        /// </summary>
        void Delete(Guid[] ids);

        TKey Add(TBusinessType data);
    }
}
