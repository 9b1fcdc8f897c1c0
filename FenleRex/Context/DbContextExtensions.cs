namespace FenleRex.Context
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// The Insert/Update calls the context makes on its Fenlerex_dbEntities: both only queue the
    /// change, which the next SubmitChanges (SaveChanges) writes.
    /// </summary>
    public static class DbContextExtensions
    {
        /// <summary>
        /// Queues the entity as a new row.
        /// </summary>
        public static void Insert<T>(this DbContext context, T entity) where T : class
        {
            context.Set<T>().Add(entity);
        }

        /// <summary>
        /// Attaches the entity as modified, so every mapped column is written. An entity queued
        /// by Insert and not yet saved stays an insert.
        /// </summary>
        public static void Update<T>(this DbContext context, T entity) where T : class
        {
            var entry = context.Entry(entity);
            if (entry.State != EntityState.Added)
            {
                entry.State = EntityState.Modified;
            }
        }

        /// <summary>
        /// The first row matching the predicate among those the context holds (rows queued by
        /// Insert included), else the first one in the database.
        /// </summary>
        public static T FirstLocalOrDefault<T>(this DbSet<T> set, Expression<Func<T, bool>> predicate) where T : class
        {
            return set.Local.AsQueryable().FirstOrDefault(predicate) ?? set.FirstOrDefault(predicate);
        }
    }
}
