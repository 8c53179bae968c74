/*
 * Defines the stored entity, with a 128-character limit on Name, and the Entity Framework context
 * exposing it as Items.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;

namespace CE40PerformanceTest
{
    public class ModelItem
    {
        public int Id { get; set; }

        [MaxLength(128)]
        public string Name { get; set; }

        public long Number { get; set; }
    }

    public class ModelContext : DbContext
    {
        public DbSet<ModelItem> Items { get; set; }
    }
}
