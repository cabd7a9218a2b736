/*
 * Holds one string constant, package_name, as a compile-time identifier.
 */
namespace TELRELOR
{
    public static class GPIds
    {
        public const string package_name = "com.rensaRen.slotsworldchampionship";
    }
}
