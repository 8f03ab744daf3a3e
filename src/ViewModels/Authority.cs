/*
 * Numeric authority codes for system and feeder features, where each feature's Only value is its
 * Edit value plus eight, for example SystemAccountMaEdit 1 and SystemAccountMaOnly 9, or
 * FeederIndexEdit 0x6 and FeederIndexOnly 0xe, which is 14.
 */
using System.Web;

namespace DALBERA.ViewModels
{
    public enum SystemAuthority
    {
        NotLogin = 0,

        SystemAccountMaEdit = 1,
        SystemAccountMaOnly = 9,

        SystemAuthGroupMaEdit = 2,
        SystemAuthGroupMaOnly = 10,

        SystemEquipHistoryEdit = 4,
        SystemEquipHistoryOnly = 12,


    }

    public enum FeederAuthority
    {
        NotLogin = 0,

        /////指標管理
        FeederIndexEdit = 0x6,
        FeederIndexOnly = 0xe,

        /////資產管理
        FeederManaAsetEdit = 0x7,
        FeederManaAsetOnly = 0xf,

        /////告警設定
        FeederManaAlertEdit = 0x8,
        FeederManaAlertOnly = 0x10,

    }
}
