/*
 * Builds, once, a registry security descriptor that allows the Everyone group to read and write a
 * key and its subkeys, and hands the same cached instance to every caller.
 */
using System.Security.AccessControl;


namespace VSE
{
    public class ZennoNiaRegistrySecurity
    {
        static private RegistrySecurity m_RegistrySecurity;

        static public RegistrySecurity GetZennoNiaRegistrySecurity()
        {
            if (m_RegistrySecurity == null)
            {
                // Created lazily on the first call, with no locking; all callers share, and can
                // change, this one object.
                m_RegistrySecurity = new RegistrySecurity();

                // Add access rule for everyone.
                RegistryAccessRule accessRule = new RegistryAccessRule("Everyone",
                    RegistryRights.ReadKey | RegistryRights.WriteKey,
                    InheritanceFlags.ContainerInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow);

                // ContainerInherit carries the rule down to subkeys created under a key that uses
                // this descriptor.
                m_RegistrySecurity.AddAccessRule(accessRule);
            }

            return m_RegistrySecurity;
        }
    }
}
