/*
 * Entity Framework context built from the "SampleDbContext" connection-string name, with one DbSet
 * for each mapped table, including the user and group-right tables.
 */
using DALBERA.Models.Table;
using System.Data.Entity;
using System.Web;

namespace DALBERA.Models.Context
{
    public class SampleDbContext : DbContext
    {
        public SampleDbContext()
            : base("SampleDbContext")
        {
            // A null initializer stops Entity Framework from creating or checking the schema, so
            // the tables must already exist and match the mapped classes.
            Database.SetInitializer<SampleDbContext>(null);
        }



        public virtual DbSet<FILTERLIST> FILTERLIST { get; set; }

        public virtual DbSet<FILTERLOOKUP> FILTERLOOKUP { get; set; }

        public virtual DbSet<ALERTLIST> ALERTLIST { get; set; }

        public virtual DbSet<ALERTSET> ALERTSET { get; set; }
        public virtual DbSet<CastInfo_FTU> CastInfo_FTU { get; set; }
        public virtual DbSet<Table.Configdi> Configdi { get; set; }
        public virtual DbSet<Table.Configai> Configai { get; set; }
        public virtual DbSet<MSGLOG> MSGLOG { get; set; }
        public virtual DbSet<Groupright> Groupright { get; set; }
        public virtual DbSet<Userlist> Userlist { get; set; }
        public virtual DbSet<seresult> Seresults { get; set; }
        public virtual DbSet<TransformationSetting> TransformationSetting { get; set; }




    }




}
