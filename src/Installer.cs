/*
 * Registers a machine-level code access security group that grants the FullTrust permission set to
 * assemblies under the install folder, and removes that group on uninstall. Install and Uninstall
 * each run the base installer first. Both then look up the policy level labelled "Machine" and
 * search the root group's direct children for the group by name. Install adds the group and
 * Uninstall removes it, and either one saves the policy afterwards. The install folder comes from
 * the installer context's assemblypath parameter.
 */
using System;
using System.IO;
using System.Security.Policy;
using System.Security;
using System.Windows.Forms;
using System.ComponentModel;
using System.Configuration.Install;
using System.Globalization;

namespace RalreDor.OutSpoken
{
    /// <summary>
    /// RunInstaller(true) makes installer tools pick this class up and call Install and Uninstall.
    /// </summary>
    [RunInstaller(true)]
    public class Installer : System.Configuration.Install.Installer
    {
        /// <summary>
        /// GetPolicyLevel compares each level's label with this value using CompareTo, and a level
        /// is chosen only on an exact result of zero.
        /// </summary>
        private readonly string _PolicyLevel = "Machine";
        /// <summary>
        /// This name goes to NamedPermissionSet and becomes the permission set in the new group's
        /// policy statement.
        /// </summary>
        private readonly string _PermissionSet = "FullTrust";
        private readonly string _GroupDescription = "Code access security for the OutSpopken application";        
        private readonly string _productName = "OutSpoken";
        /// <summary>
        /// This field is not readonly because CodeGroupName fills it in when it is empty; with this
        /// initial value the lookup name stays "OutSpoken".
        /// </summary>
        private string _GroupName = "OutSpoken";

        public Installer()
        {

        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            // The base install runs first; a failure in the security step shows the error, rolls
            // back and propagates, so the setup fails instead of committing.
            base.Install(stateSaver);
            try
            {
                this.ConfigureCodeAccessSecurity();
            }
            catch (Exception ex)
            {
                // The full exception text is shown, the base install is undone, and the bare throw
                // then rethrows with the original stack.
                MessageBox.Show(ex.ToString(), "Install Error");
                this.Rollback(stateSaver);
                throw;
            }
        }

        private void ConfigureCodeAccessSecurity()
        {
            PolicyLevel policyLevel = this.GetPolicyLevel();

            // A group is added only when no child of that name exists, so running Install twice
            // still leaves one group.
            if ((this.GetCodeGroup(policyLevel) == null))
            {
                System.Security.PermissionSet permissionSet = new NamedPermissionSet(this._PermissionSet);

                // The URL condition uses the install folder with a trailing wildcard, so
                // assemblies whose location falls under that folder match.
                IMembershipCondition conditions = new UrlMembershipCondition(this.InstallDirectory);

                PolicyStatement policyStatement = new PolicyStatement(permissionSet);

                // A union group adds its permissions to those of the other matching groups; this
                // one carries FullTrust.
                CodeGroup codeGroup = new UnionCodeGroup(conditions, policyStatement);

                codeGroup.Description = this._GroupDescription;

                codeGroup.Name = (this._GroupName);

                // The group goes directly under the root, the only level GetCodeGroup searches.
                // SavePolicy then persists the edited policy.
                policyLevel.RootCodeGroup.AddChild(codeGroup);

                SecurityManager.SavePolicy();
            }
        }

        private PolicyLevel GetPolicyLevel()
        {
            PolicyLevel policyLevel = null;
            System.Collections.IEnumerator enumerator = SecurityManager.PolicyHierarchy();

            // The loop stops at the first level whose label matches, and leaves policyLevel null
            // if none does.
            while (enumerator.MoveNext())
            {
                PolicyLevel item = (PolicyLevel)(enumerator.Current);

                if ((item.Label.CompareTo(this._PolicyLevel) == 0))
                {
                    policyLevel = item;
                    break;
                }
            }

            if ((policyLevel == null))
            {
                // Throwing here makes Install show the error and roll back, while Uninstall's
                // catch only shows a message.
                throw new SecurityException("Could not find Machine Policy level. Code Access Security is not configured for this application.");
            }

            return policyLevel;
        }

        private CodeGroup GetCodeGroup(PolicyLevel policyLevel)
        {
            foreach (CodeGroup codeGroup in policyLevel.RootCodeGroup.Children)
            {
                // Names are compared with CompareTo, by the current culture; a child group with a
                // null name would throw here.
                if ((codeGroup.Name.CompareTo(this.CodeGroupName) == 0))
                {
                    return codeGroup;
                }
            }

            return null;
        }        

        private string CodeGroupName
        {
            get
            {
                // This branch runs only when _GroupName is empty, and it builds a name such as
                // "[OutSpoken] C:\App\*".
                if ((this._GroupName.Length == 0))
                {
                    this._GroupName = string.Format(CultureInfo.CurrentCulture, "[{0}] {1}", this._productName, this.InstallDirectory);
                }
                return this._GroupName;
            }
        }

        private string InstallDirectory
        {
            get
            {
                string assemblyPath = Context.Parameters["assemblypath"];

                // The assembly file's folder with a wildcard segment, so C:\App\OutSpoken.dll
                // becomes C:\App\* for the URL membership condition.
                string installPath = Path.Combine(Path.GetDirectoryName(assemblyPath), "*");

                return installPath;
            }
        }   
     
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            // Unlike Install, a failure here is only reported and not rethrown, so the uninstall
            // goes on even if the policy group stays.
            base.Uninstall(savedState);            
            try
            {
                UninstallCodeAccessSecurity();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to uninstall code access security:\n\n" + ex.ToString());
            }
        }

        private void UninstallCodeAccessSecurity()
        {
            PolicyLevel policyLevel = this.GetPolicyLevel();
            CodeGroup codeGroup = this.GetCodeGroup(policyLevel);

            // When no group of that name exists, nothing is removed and the policy is not saved.
            if ((codeGroup != null))
            {
                policyLevel.RootCodeGroup.RemoveChild(codeGroup);
                SecurityManager.SavePolicy();
            }
        }
    }
}
