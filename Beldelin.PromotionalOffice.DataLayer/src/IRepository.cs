using System;
using System.Linq;
using System.Linq.Expressions;

namespace Beldelin.PromotionalOffice.DataLayer
{
	/// <summary>
	/// Generic data access; queries stay IQueryable, so filtering can run in the store.
	/// </summary>
	public interface IRepository<T>
	{
        /// <summary>
        /// Inserts the entity into the database
        /// </summary>
        /// <param name="entity">The entity</param>
		void Insert(T entity);

        /// <summary>
        /// Deletes the entity from the database
        /// </summary>
        /// <param name="entity">The entity</param>
		void Delete(T entity);

        /// <summary>
        /// Searches if the given predicate is found 
        /// </summary>
        /// <param name="predicate">The predicate</param>
        /// <returns>IQueryable with results of the search</returns>
		IQueryable<T> SearchFor(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Gets all the entities
        /// </summary>
        /// <returns>IQueryable with results of the search</returns>
        IQueryable<T> GetAll();

        /// <summary>
        /// Gets the entity by the primary key
        /// </summary>
        /// <param name="id">The id</param>
        /// <returns>Type T</returns>
		T GetById(long id);
	}
}
