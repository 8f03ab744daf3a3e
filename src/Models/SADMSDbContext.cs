/*
 * Entity Framework context that exposes the mapped tables as DbSet properties. Each set's table
 * comes from its entity's Table attribute and not from the property name, so renaming a property
 * leaves the table unchanged.
 */
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;
using DALBERA.Models.Table;

namespace DALBERA.Models
{
    public class SADMSDbContext : DbContext
    {
        /// <summary>
        /// The "name=" form requires a connection string named SADMSDbContext in configuration;
        /// Entity Framework throws when it is missing.
        /// </summary>
        public SADMSDbContext()
            : base("name=SADMSDbContext")
        {

        }

        /// <summary>
        /// The sets are virtual so Entity Framework and test doubles can override them.
        /// </summary>
        public virtual DbSet<Userlist> Userlist { get; set; }
        public virtual DbSet<Grouplist> Grouplist { get; set; }
        public virtual DbSet<Groupright> Groupright { get; set; }
        public virtual DbSet<Userlog> Userlog { get; set; }
        public virtual DbSet<CastInfo_FTU> Castinfo_ftu { get; set; }
        public virtual DbSet<Configdi> Configdi { get; set; }
        public virtual DbSet<Configai> Configai { get; set; }
        public virtual DbSet<Realdi> Realdi { get; set; }
        public virtual DbSet<Realai> Realai { get; set; }
        public virtual DbSet<Di_record> Di_record { get; set; }
        public virtual DbSet<Ai_record> Ai_record { get; set; }
        public virtual DbSet<FILTERLIST> FILTERLIST { get; set; }
        public virtual DbSet<FILTERLOOKUP> FILTERLOOKUP { get; set; }
        public virtual DbSet<ALERTLIST> ALERTLIST { get; set; }
        public virtual DbSet<ALERTSET> ALERTSET { get; set; }
        public virtual DbSet<MSGLOG> MSGLOG { get; set; }
        /// <summary>
        /// The property is Seresults, but the entity's Table attribute still maps it to seresult.
        /// </summary>
        public virtual DbSet<seresult> Seresults { get; set; }
        public virtual DbSet<TransformationSetting> TransformationSetting { get; set; }
        public virtual DbSet<Ftulist> Ftulist { get; set; }

        public virtual DbSet<Msgfilter> Msgfilter { get; set; }

    }
}
