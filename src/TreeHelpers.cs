/*
 * Small types the tree code calls: the Add delegate that FillTree invokes on the UI thread, the
 * folder record kept by AddNode, and TreeNode.HideCheckBox for the tree's root node.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PSTConverterWizard
{
    public delegate void Add(TreeNode treeNodes, string strSource, int iImage, int yImage);

    public class FolderInfoClass
    {
        public string FolderName;
        public string Parent;
    }

    public static class TreeNodeExtensions
    {
        private const int TVIF_STATE = 0x8;
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TVM_SETITEM = 0x1100 + 63;

        [StructLayout(LayoutKind.Sequential)]
        private struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            public IntPtr pszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref TVITEM item);

        /// <summary>
        /// Clears the node's check-box state image. Where there is no Win32 tree control (Mono's
        /// own drawing), the node keeps its box.
        /// </summary>
        public static void HideCheckBox(this TreeNode node)
        {
            TVITEM item = new TVITEM { hItem = node.Handle, mask = TVIF_STATE, stateMask = TVIS_STATEIMAGEMASK, state = 0 };
            try
            {
                SendMessage(node.TreeView.Handle, TVM_SETITEM, IntPtr.Zero, ref item);
            }
            catch (DllNotFoundException)
            {
            }
        }
    }
}
