/*
 * Five integer ids for dump values, with gaps between the numbers rather than a consecutive run.
 */
namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Identifiers
{
    public static class DumpDataIds
    {
        public const int DUMP_TOTALANGLE_ID = 0;
        public const int DUMP_KNEEANGLE_ID = 9;
        public const int DUMP_JOINTLOAD_ID = 11;
        public const int DUMP_DMS_LOAD_ID = 14;
        public const int DUMP_DMS_AX_ID = 15;
    }
}
