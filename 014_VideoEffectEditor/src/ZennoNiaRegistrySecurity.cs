/*
 * Lazily builds one shared registry security descriptor and returns that same instance to every
 * caller.
 */
using System.Security.AccessControl;

namespace Framework.UI.Admin
{
    public class ZennoNiaRegistrySecurity
    {
        private static RegistrySecurity m_RegistrySecurity;

        public static RegistrySecurity GetZennoNiaRegistrySecurity()
        {
            if (m_RegistrySecurity == null)
            {
                m_RegistrySecurity = new RegistrySecurity();

                // Allows Everyone to read and write keys, applied to this key and inherited by its
                // subkeys through ContainerInherit.
                RegistryAccessRule rule = new RegistryAccessRule("Everyone",
                    RegistryRights.ReadKey | RegistryRights.WriteKey, InheritanceFlags.ContainerInherit, PropagationFlags.None,
                    AccessControlType.Allow);

                m_RegistrySecurity.AddAccessRule(rule);
            }

            return m_RegistrySecurity;
        }
    }
}
