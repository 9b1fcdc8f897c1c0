/*
 * Runs a query method found by reflection on DomainContext and shows its result one page at a
 * time. Load picks the overload, binds QueryParameters to it by name, and then keeps either the
 * ordered query, which is re-run with Skip/Take for every page, or a list copy of the rows, which
 * is sliced in memory. ShowPage is the only method that fills the current page, and it also raises
 * the reset, property and command notifications. Set DomainContext, QueryName and the parameters
 * before calling Load; setting PageSize redisplays whatever is already loaded without querying
 * again.
 */
namespace System.Windows.Data
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Windows.Input;

    /// <summary>
    /// A named argument of the query that a PagedCollectionView runs.
    /// </summary>
    public class Parameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// Raised after a PagedCollectionView has loaded its query.
    /// </summary>
    public class LoadedDataEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The paging source of the lists. Load() calls the DomainContext method named QueryName, binding
    /// QueryParameters to its parameters by name, and the view then enumerates one page of PageSize
    /// rows (all rows when PageSize is 0). An IQueryable result that is ordered is paged by the query
    /// itself (Skip/Take); any other result is read once and paged in memory.
    /// </summary>
    public class PagedCollectionView : IEnumerable, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Non-null only while the query pages itself; in that mode rows is null, and otherwise
        /// rows holds every row and this field is null.
        /// </summary>
        private IQueryable orderedQuery;
        private IList<object> rows = new List<object>();
        private List<object> page = new List<object>();
        private int pageSize;
        private int pageIndex;
        private int totalItemCount;

        public PagedCollectionView()
        {
            QueryParameters = new Collection<Parameter>();
            // First and Last use the same can-execute tests as Previous and Next, so each is
            // disabled when the view is already at that end.
            FirstPageCommand = new PageCommand(() => MoveToFirstPage(), () => CanMoveToPreviousPage);
            PreviousPageCommand = new PageCommand(() => MoveToPreviousPage(), () => CanMoveToPreviousPage);
            NextPageCommand = new PageCommand(() => MoveToNextPage(), () => CanMoveToNextPage);
            LastPageCommand = new PageCommand(() => MoveToLastPage(), () => CanMoveToNextPage);
        }

        /// <summary>
        /// A view over fixed rows (design-time data); Load() is not needed.
        /// </summary>
        public PagedCollectionView(IEnumerable source)
            : this()
        {
            SetRows(source);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<LoadedDataEventArgs> LoadedData;

        public object DomainContext { get; set; }
        public string QueryName { get; set; }
        public Collection<Parameter> QueryParameters { get; private set; }

        public int PageSize
        {
            get { return pageSize; }
            set
            {
                // A negative size counts as 0 (no paging). Any change returns to the first page.
                pageSize = Math.Max(0, value);
                ShowPage(0);
            }
        }

        public int PageCount
        {
            // Rounds up. For example, 45 rows with 20 per page gives (45 + 19) / 20 = 3 pages, and
            // 0 rows gives 0 pages.
            get { return pageSize == 0 ? (totalItemCount > 0 ? 1 : 0) : (totalItemCount + pageSize - 1) / pageSize; }
        }

        /// <summary>Rows the query gave in all.</summary>
        public int TotalItemCount
        {
            get { return totalItemCount; }
        }

        public bool CanMoveToPreviousPage
        {
            get { return pageIndex > 0; }
        }

        public bool CanMoveToNextPage
        {
            get { return pageIndex + 1 < PageCount; }
        }

        public ICommand FirstPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand NextPageCommand { get; private set; }
        public ICommand LastPageCommand { get; private set; }

        /// <summary>
        /// Runs the query again with the current parameter values and shows its first page. An
        /// error of the query is thrown to the caller.
        /// </summary>
        public void Load()
        {
            object result = Query();
            var queryable = result as IQueryable;
            // Query-side paging needs both a page size and a sort order. An unordered or unpaged
            // result is copied into memory instead.
            if (queryable != null && pageSize > 0 && IsOrdered(queryable.Expression))
            {
                orderedQuery = queryable;
                // Setting rows to null does no harm, because ShowPage reads rows only when
                // orderedQuery is null.
                rows = null;
                // Count runs the query once to get the total; the rows themselves are fetched page
                // by page later.
                totalItemCount = (int)Call("Count", queryable);
            }
            else
            {
                SetRows(result as IEnumerable);
            }
            // A reload always starts again from the first page, even if a later page was showing
            // before.
            ShowPage(0);

            // Raised only after the first page and its notifications are in place, so handlers see
            // the new state.
            var handler = LoadedData;
            if (handler != null)
                handler(this, new LoadedDataEventArgs());
        }

        public bool MoveToFirstPage()
        {
            return MoveToPage(0);
        }

        public bool MoveToLastPage()
        {
            // With no pages this asks for page -1, and MoveToPage returns false.
            return MoveToPage(PageCount - 1);
        }

        public bool MoveToNextPage()
        {
            return MoveToPage(pageIndex + 1);
        }

        public bool MoveToPreviousPage()
        {
            return MoveToPage(pageIndex - 1);
        }

        /// <summary>
        /// Shows page index (zero-based); false, and no change, when there is no such page.
        /// </summary>
        public bool MoveToPage(int index)
        {
            // Asking for the page already shown returns false, so the query is not run again for
            // it.
            if (index < 0 || index >= PageCount || index == pageIndex)
                return false;
            ShowPage(index);
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return page.GetEnumerator();
        }

        private object Query()
        {
            if (DomainContext == null || string.IsNullOrEmpty(QueryName))
                throw new InvalidOperationException("PagedCollectionView needs a DomainContext and a QueryName to load.");

            // Overloads with more parameters are tried first. For example, if Get(a, b) cannot
            // bind because b is neither given nor optional, Get(a) is used.
            var candidates = DomainContext.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == QueryName)
                .OrderByDescending(m => m.GetParameters().Length);
            foreach (MethodInfo method in candidates)
            {
                object[] arguments;
                if (!TryBind(method.GetParameters(), out arguments))
                    continue;
                try
                {
                    return method.Invoke(DomainContext, arguments);
                }
                catch (TargetInvocationException ex)
                {
                    // Rethrows the query's own exception with its original stack trace instead of
                    // the reflection wrapper. The throw after it is never reached; it only lets
                    // the catch block end without a return.
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }
            // Reached when no overload of that name could bind all of its parameters.
            throw new MissingMethodException(DomainContext.GetType().FullName, QueryName);
        }

        // Each parameter takes the Parameter of its name, else its default value; a method with a
        // parameter that neither gives is not the one meant.
        private bool TryBind(ParameterInfo[] parameters, out object[] arguments)
        {
            arguments = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                ParameterInfo parameter = parameters[i];
                // Names match without regard to case. If two entries share a name, the first one
                // wins.
                Parameter given = QueryParameters.FirstOrDefault(p => string.Equals(p.ParameterName, parameter.Name, StringComparison.OrdinalIgnoreCase));
                if (given != null)
                    arguments[i] = ConvertValue(given.Value, parameter.ParameterType);
                else if (parameter.HasDefaultValue)
                    arguments[i] = parameter.DefaultValue;
                else
                    return false;
            }
            return true;
        }

        private static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            // An empty string becomes null for a nullable or reference target other than string.
            // For example, "" bound to an int? parameter gives null.
            if (value is string && string.IsNullOrEmpty((string)value) && target != typeof(string) && (Nullable.GetUnderlyingType(type) != null || !type.IsValueType))
                return null;
            // Parses with the current culture, converting to the underlying type. For example,
            // "12" bound to an int? parameter becomes the int 12.
            return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }

        // True when the query's own chain of operators sorts it, so that Skip/Take page it in a
        // stable order.
        private static bool IsOrdered(Expression expression)
        {
            // Walks inward through the first argument of each Queryable operator. The walk stops
            // at the source or at any method of another class. For example,
            // source.OrderBy(x).Where(y) is found to be ordered when the walk reaches OrderBy
            // under Where.
            var call = expression as MethodCallExpression;
            while (call != null && call.Method.DeclaringType == typeof(Queryable))
            {
                if (call.Method.Name.StartsWith("OrderBy", StringComparison.Ordinal) || call.Method.Name.StartsWith("ThenBy", StringComparison.Ordinal))
                    return true;
                call = call.Arguments[0] as MethodCallExpression;
            }
            return false;
        }

        private static object Call(string name, IQueryable source, params object[] arguments)
        {
            // The method is chosen by name and parameter count alone and then closed over the
            // element type. Count takes no arguments here, and Skip and Take take one each.
            MethodInfo method = typeof(Queryable).GetMethods()
                .First(m => m.Name == name && m.GetParameters().Length == arguments.Length + 1)
                .MakeGenericMethod(source.ElementType);
            return method.Invoke(null, new object[] { source }.Concat(arguments).ToArray());
        }

        private void SetRows(IEnumerable source)
        {
            orderedQuery = null;
            // The rows are copied into a list once, so paging through them never enumerates the
            // source again.
            rows = source == null ? new List<object>() : source.Cast<object>().ToList();
            totalItemCount = rows.Count;
        }

        private void ShowPage(int index)
        {
            // Clamps the index into the range of existing pages. With no pages, Min gives -1 and
            // Max turns it into 0.
            pageIndex = Math.Max(0, Math.Min(index, PageCount - 1));
            if (orderedQuery != null && pageSize > 0)
            {
                // For example, page index 2 with 20 per page runs Skip(40).Take(20) against the
                // data source each time the page changes.
                var paged = (IQueryable)Call("Take", (IQueryable)Call("Skip", orderedQuery, pageIndex * pageSize), pageSize);
                page = paged.Cast<object>().ToList();
            }
            else if (orderedQuery != null)
            {
                // An ordered query with a page size of 0 is read whole as a single page.
                page = orderedQuery.Cast<object>().ToList();
            }
            else
            {
                page = (pageSize == 0 ? rows : rows.Skip(pageIndex * pageSize).Take(pageSize)).ToList();
            }

            // Reset is raised because the whole page list is replaced rather than edited.
            var collectionChanged = CollectionChanged;
            if (collectionChanged != null)
                collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            // These are raised on every page change whether or not their values changed, so bound
            // pager controls always re-read them.
            foreach (string name in new[] { "PageCount", "TotalItemCount", "CanMoveToPreviousPage", "CanMoveToNextPage" })
                OnPropertyChanged(name);
            // The cast holds because the constructor creates all four commands as PageCommand.
            foreach (PageCommand command in new[] { FirstPageCommand, PreviousPageCommand, NextPageCommand, LastPageCommand })
                command.RaiseCanExecuteChanged();
        }

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        private class PageCommand : ICommand
        {
            private readonly Action execute;
            private readonly Func<bool> canExecute;

            public PageCommand(Action execute, Func<bool> canExecute)
            {
                this.execute = execute;
                this.canExecute = canExecute;
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                // Evaluated on every call, so the result follows the current page until
                // CanExecuteChanged prompts a re-check.
                return canExecute();
            }

            public void Execute(object parameter)
            {
                execute();
            }

            public void RaiseCanExecuteChanged()
            {
                var handler = CanExecuteChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }
    }
}
