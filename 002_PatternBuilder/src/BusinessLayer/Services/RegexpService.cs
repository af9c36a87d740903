using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PatternBuilder.BusinessLayer.RegularExpression;
using PatternBuilder.Core.DefinitionHierarchy;
using PatternBuilder.Core.Trees;
using PatternBuilder.Storage.MsSqlStorage;

namespace PatternBuilder.BusinessLayer.Services
{
    /// <summary>
    /// The stored regular expressions and their relations, read from and written to the
    /// DataContext database.
    /// </summary>
    public class RegexpService : BaseService<Regexp, Guid>
    {
        /// <summary>
        /// Queries append only WHERE and ORDER BY to this. ReadRegexp reads Name, Expression,
        /// ProjectId and UseForMatch by name, so these columns must stay.
        /// </summary>
        private const string SelectRegexp = "SELECT Id, Name, Expression, ProjectId, UseForMatch FROM Regexp";

        public RegexpService(bool objectTrackingEnabled)
            : base(objectTrackingEnabled)
        { }

        /// <summary>
        /// The expressions a project sees: the shared ones (no project) and the project's own.
        /// </summary>
        public List<Regexp> GetVisibleRegexpList(Guid projectId)
        {
            CheckDisposable();
            // Sorted by Name alone, so shared and project rows are interleaved. projectId goes in
            // as a parameter.
            return ReadRegexps(DataContext.Query(SelectRegexp + " WHERE ProjectId IS NULL OR ProjectId = @projectId ORDER BY Name",
                new SqlParameter("@projectId", projectId)));
        }

        public List<Regexp> GetAllRegexpes()
        {
            CheckDisposable();
            return ReadRegexps(DataContext.Query(SelectRegexp + " ORDER BY Name"));
        }

        /// <summary>
        /// One tree per stored expression, keyed by its Id: the root holds the expression and its
        /// children the related expressions in Position order.
        /// </summary>
        public Dictionary<Guid, RegexpTree> GetRegexpTrees()
        {
            CheckDisposable();
            // Every expression is loaded so that child expressions can be looked up. ToDictionary
            // throws on a duplicate Id.
            var regexps = GetAllRegexpes().ToDictionary(r => r.Id);
            // The ParentId, Position order makes the per-parent filter below yield children in
            // Position order.
            var relations = ReadRelations(DataContext.Query("SELECT Id, ParentId, ChildId, Position FROM RegexpItemRelations ORDER BY ParentId, Position"));

            var trees = new Dictionary<Guid, RegexpTree>();
            foreach (var regexp in regexps.Values)
            {
                var tree = new RegexpTree();
                var root = tree.CreateItem(regexp.Id, regexp.Expression);
                // A relation whose child is not a stored expression is skipped.
                foreach (var relation in relations.Where(r => r.ParentId == regexp.Id && regexps.ContainsKey(r.ChildId)))
                {
                    // Keys are 0, 1, 2... in arrival order, not the stored Position. Example:
                    // Positions 2, 5, 9 become keys 0, 1, 2. Only one level is built, and a child
                    // node gets no children of its own.
                    root.ChildNodes.Add(root.ChildNodes.Count, new RegexpNode(relation.ChildId, regexps[relation.ChildId].Expression));
                }
                trees.Add(regexp.Id, tree);
            }
            return trees;
        }

        public List<RegexpRelationItem> GetRegexpRelationsByParentId(Guid parentId)
        {
            CheckDisposable();
            // The inner join leaves out any relation whose child row is missing.
            var table = DataContext.Query(
                "SELECT rel.Id, rel.ParentId, rel.ChildId, rel.Position, r.Name, r.Expression, r.ProjectId, r.UseForMatch " +
                "FROM RegexpItemRelations rel INNER JOIN Regexp r ON r.Id = rel.ChildId WHERE rel.ParentId = @parentId ORDER BY rel.Position",
                new SqlParameter("@parentId", parentId));

            var result = new List<RegexpRelationItem>();
            foreach (DataRow row in table.Rows)
            {
                // The child's Id comes from ChildId, because the Id column here belongs to the
                // relation.
                var child = ReadRegexp(row, "ChildId");
                result.Add(new RegexpRelationItem
                {
                    Id = DataContext.ToGuid(row["Id"]).Value,
                    ParentId = DataContext.ToGuid(row["ParentId"]).Value,
                    ChildId = child.Id,
                    Position = Convert.ToInt32(row["Position"]),
                    RegularExpression = child,
                    ProjectId = child.ProjectId
                });
            }
            return result;
        }

        /// <summary>
        /// Stores a new expression; an empty Id is given a new one. Returns the Id.
        /// </summary>
        public override Guid Add(Regexp data)
        {
            CheckDisposable();
            // Guid.Empty marks a new record. The generated Id is written back into the caller's
            // object.
            if (data.Id == Guid.Empty)
            {
                data.Id = Guid.NewGuid();
            }

            // A null Name or ProjectId is stored as NULL, and a null Expression as ''.
            DataContext.Execute("INSERT INTO Regexp (Id, Name, Expression, ProjectId, UseForMatch) VALUES (@id, @name, @expression, @projectId, @useForMatch)",
                new SqlParameter("@id", data.Id),
                new SqlParameter("@name", (object)data.Name ?? DBNull.Value),
                new SqlParameter("@expression", data.Expression ?? string.Empty),
                new SqlParameter("@projectId", (object)data.ProjectId ?? DBNull.Value),
                new SqlParameter("@useForMatch", data.UseForMatch));
            return data.Id;
        }

        private static List<Regexp> ReadRegexps(DataTable table)
        {
            var result = new List<Regexp>();
            foreach (DataRow row in table.Rows)
            {
                result.Add(ReadRegexp(row, "Id"));
            }
            return result;
        }

        /// <summary>
        /// idColumn names the column that holds the expression's Id: "Id" for plain reads,
        /// "ChildId" for the relation join.
        /// </summary>
        private static Regexp ReadRegexp(DataRow row, string idColumn)
        {
            // A NULL Name reads back as null, since DBNull as string gives null. A NULL Expression
            // becomes "" instead.
            return new Regexp
            {
                Id = DataContext.ToGuid(row[idColumn]).Value,
                Name = row["Name"] as string,
                Expression = row["Expression"] as string ?? string.Empty,
                ProjectId = DataContext.ToGuid(row["ProjectId"]),
                UseForMatch = Convert.ToBoolean(row["UseForMatch"])
            };
        }

        private static List<RegexpItemRelations> ReadRelations(DataTable table)
        {
            var result = new List<RegexpItemRelations>();
            foreach (DataRow row in table.Rows)
            {
                result.Add(new RegexpItemRelations
                {
                    Id = DataContext.ToGuid(row["Id"]).Value,
                    ParentId = DataContext.ToGuid(row["ParentId"]).Value,
                    ChildId = DataContext.ToGuid(row["ChildId"]).Value,
                    Position = Convert.ToInt32(row["Position"])
                });
            }
            return result;
        }
    }
}
