// Stand-in for an Entity Framework 6 provider for PostgreSQL: the store types that the project's
// entities use, and how they map to EF's primitive types.
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace PostgreSqlEntityFramework
{
    public sealed class PostgreSqlProviderManifest : DbXmlEnabledProviderManifest
    {
        private const string ManifestXml =
@"<ProviderManifest Namespace=""PostgreSQL"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest"">
  <Types>
    <Type Name=""bool"" PrimitiveTypeKind=""Boolean"" />
    <Type Name=""int4"" PrimitiveTypeKind=""Int32"" />
    <Type Name=""float8"" PrimitiveTypeKind=""Double"" />
    <Type Name=""timestamp"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions><Precision Minimum=""0"" Maximum=""6"" DefaultValue=""6"" Constant=""false"" /></FacetDescriptions>
    </Type>
    <Type Name=""text"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""1073741823"" DefaultValue=""1073741823"" Constant=""false"" />
        <Unicode DefaultValue=""true"" Constant=""false"" />
        <FixedLength DefaultValue=""false"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
  </Types>
</ProviderManifest>";

        public PostgreSqlProviderManifest()
            : base(XmlReader.Create(new StringReader(ManifestXml)))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            return Usage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            return Usage(StoreTypeNameToStorePrimitiveType[StoreTypeName(((PrimitiveType)edmType.EdmType).PrimitiveTypeKind)]);
        }

        internal static string StoreTypeName(PrimitiveTypeKind kind)
        {
            switch (kind)
            {
                case PrimitiveTypeKind.Boolean: return "bool";
                case PrimitiveTypeKind.Int32: return "int4";
                case PrimitiveTypeKind.Double: return "float8";
                case PrimitiveTypeKind.DateTime: return "timestamp";
                case PrimitiveTypeKind.String: return "text";
                // Only five kinds map here. Any other kind, such as Int64 or Decimal, throws,
                // whereas the Npgsql EF6 provider maps those types.
                default: throw new ProviderIncompatibleException("No PostgreSQL type for " + kind);
            }
        }

        private static TypeUsage Usage(PrimitiveType type)
        {
            switch (type.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String: return TypeUsage.CreateStringTypeUsage(type, true, false);
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDateTimeTypeUsage(type, null);
                default: return TypeUsage.CreateDefaultTypeUsage(type);
            }
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Every information type throws here, so EF features that read the store schema or
            // mapping from the provider fail. The Npgsql EF6 provider supplies them.
            throw new ProviderIncompatibleException("No " + informationType + " for PostgreSQL");
        }
    }
}
