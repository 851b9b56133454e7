using System;
using System.Collections;
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// Orders the device tree. Roots keep their designer order, because the window looks them up
    /// by index. Devices go by endpoint (Modbus TCP "ip:port"), then address, then text, so a node
    /// that replaces another for the same endpoint takes its place.
    /// </summary>
    public class NodeSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            TreeNode a = (TreeNode)x;
            TreeNode b = (TreeNode)y;

            if (a.Parent == null || b.Parent == null)
                return a.Index.CompareTo(b.Index);

            int result = String.CompareOrdinal(Endpoint(a), Endpoint(b));
            if (result == 0)
                result = Address(a).CompareTo(Address(b));
            if (result == 0)
                result = String.CompareOrdinal(a.Text, b.Text);
            return result;
        }

        /// <summary>
        /// "ip:port" of a TCP module or of an unidentified "ip:port (Unidentified)" node; empty
        /// for others.
        /// </summary>
        static string Endpoint(TreeNode node)
        {
            TcpModuleTag tag = node.Tag as TcpModuleTag;
            if (tag != null)
                return tag.IpAddress + ":" + tag.Port;
            if (node.Tag == null && node.Text.Contains("Unidentified"))
                return node.Text.Split(' ')[0];
            return String.Empty;
        }

        static int Address(TreeNode node)
        {
            ModuleTag tag = node.Tag as ModuleTag;
            return tag == null ? -1 : tag.Address;
        }
    }
}
