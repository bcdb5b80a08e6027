using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using FolderSelect;

namespace PSTConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }

        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }

        private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }

        private void btnSourceDirectory_Click(object sender, EventArgs e)
        {

            try
            {
                c08836600090ca2436543bfb259bbd417.Clear();

                FolderSelectDialog fsd0 = new FolderSelectDialog();

                if (fsd0.ShowDialog(Handle))
                {
                    c74b5d43d84eaea32766b19919e47cb42.Text = fsd0.FileName;
                    c766f5c71db5a3ef166860263c4061dd5 = false;
                    strSourceDirectory = fsd0.FileName;
                }

            }
            catch
            {
                c3686aad88d281359b69de913c0b1850d.Visible = false;
            }
        }




        private void control1_Event(object sender, EventArgs e)
        {

        }
        private void tvFolders_AfterCheck(object sender, TreeViewEventArgs e)
        {
            e.Node.ExpandAll();

            if (e.Node.Nodes.Count > 0)
            {
                //only direct children                
                if (e.Node.Checked)
                {
                    SetNodeCheckedTrue(e.Node);
                }
                else
                {
                    SetNodeCheckedFalse(e.Node);
                }
            }
        }

        private void tvFolders_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                e.Node.HideCheckBox();
            }
            e.DrawDefault = true;
        }
        private void SetNodeCheckedTrue(TreeNode node)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                childNode.Checked = node.Checked;
            }
        }
        private void SetNodeCheckedFalse(TreeNode node)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                childNode.Checked = node.Checked;
            }
        }



        private void control2_Event(object sender, EventArgs e)
        {

        }





        private void control3_Event(object sender, EventArgs e)
        {

        }


        private void control4_Event(object sender, EventArgs e)
        {

        }
        private void control5_Event(object sender, EventArgs e)
        {

        }
        private void control6_Event(object sender, EventArgs e)
        {

        }


        private void control7_Event(object sender, EventArgs e)
        {


        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void control8_Event(object sender, EventArgs e)
        {

        }


        private void control9_Event(object sender, EventArgs e)
        {

        }

        private void panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        private void control10_Event(object sender, EventArgs e)
        {

        }

        private void panel3_Paint(object sender, PaintEventArgs e)
        {

        }

        private void panel4_Paint(object sender, PaintEventArgs e)
        {

        }

        private void panel5_Paint(object sender, PaintEventArgs e)
        {
        }




        private void control11_Event(object sender, EventArgs e)
        {

        }

        private void panel6_Paint(object sender, PaintEventArgs e)
        {

        }

        private void control1_CancelEvent(object sender, CancelEventArgs e)
        {

        }



        private void control12_Event(object sender, EventArgs e)
        {

        }

        private void control13_Event(object sender, EventArgs e)
        {

        }

        private void control14_Event(object sender, EventArgs e)
        {

        }

        private void control15_Event(object sender, EventArgs e)
        {


        }




        private void control16_Event(object sender, EventArgs e)
        {

        }



        private void panel7_Paint(object sender, PaintEventArgs e)
        {

        }

        private void control17_Event(object sender, EventArgs e)
        {

        }

        private void control18_Event(object sender, EventArgs e)
        {

        }

        private void control19_Event(object sender, EventArgs e)
        {

        }

        private void control20_Event(object sender, EventArgs e)
        {

        }

        private void control21_Event(object sender, EventArgs e)
        {

        }

        private void control22_Event(object sender, EventArgs e)
        {

        }

        private void control23_Event(object sender, EventArgs e)
        {

        }


        private void linkLabel4_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(7398)));

        }

        private void linkLabel5_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8515)));

        }


        private void linkLabel6_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2719)));
        }



        private void control24_Event(object sender, EventArgs e)
        {

        }





        private void comboBoxOutputFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clear the content in text box
            c3372450a2779d60dccf3962bdb420374.Text = "";

            cf2f0be3846e953e27808c57165d5a609.Enabled = true;
            c78ca372a467e3451c04b51ebdb55478b.Checked = false;

            cb85e20875fd752b9a086036ebca0a429 = c6798e01e18fcde6e61a86a3ec8b164cf.SelectedIndex;

            if (cb85e20875fd752b9a086036ebca0a429 == 4)
            {
                c144c03d471ecdc45ab6e4b24bc55a544.Visible = true;
                c3372450a2779d60dccf3962bdb420374.Visible = true;
                cf2f0be3846e953e27808c57165d5a609.Visible = true;
                cf358464b17ffb3909a085692a45165d1.Visible = false;
                c7b8857b97b0ee3a3ed14153cb5f3ff14.Visible = false;
                c40e5fa3a0a5160cb145ea41dc83ee31f.Visible = false;
                ca2eaf95a84816ea85477826ddd7b30e7.Visible = false;
                c78ca372a467e3451c04b51ebdb55478b.Visible = false;
                c3037233f9825316c32b8b80a00a510ab.Enabled = false;

                c3372450a2779d60dccf3962bdb420374.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                cd0d88bcc26b207c1fdcedf25299e4f39.InitialDirectory = c3372450a2779d60dccf3962bdb420374.Text;

                cd82265823433df47ed3ba7022e9f1095 = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2376);
                cd0d88bcc26b207c1fdcedf25299e4f39.Filter = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8360);

                var now = DateTime.Now;

                var dtString = now.ToString(A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2062));

                var converted = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8574) + dtString;

                cd0d88bcc26b207c1fdcedf25299e4f39.FileName = converted;

                c3372450a2779d60dccf3962bdb420374.Text = c3372450a2779d60dccf3962bdb420374.Text +
                    A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2133) + converted +
                    A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8597);

                c81134db5d6528c17519cacbe17b3953d.Enabled = true;
                ca741d08f3f33612ec44b5bd5534623e8.Enabled = true;
                ccaaabbaa79c1d4ab9d5b9fe3bff12dd3.Enabled = true;
                cfd878ba55c6b405e067e29ae73f58cb0.Enabled = false;
                return;
            }

            cfd878ba55c6b405e067e29ae73f58cb0.Enabled = true;

            c81134db5d6528c17519cacbe17b3953d.Enabled = false;
            ca741d08f3f33612ec44b5bd5534623e8.Enabled = false;
            ccaaabbaa79c1d4ab9d5b9fe3bff12dd3.Enabled = false;

            if (cb85e20875fd752b9a086036ebca0a429 == 15 || cb85e20875fd752b9a086036ebca0a429 == 19 || cb85e20875fd752b9a086036ebca0a429 == 21)
            {
                if (cb85e20875fd752b9a086036ebca0a429 == 15) cf358464b17ffb3909a085692a45165d1.Text = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8606);
                else if (cb85e20875fd752b9a086036ebca0a429 == 19) cf358464b17ffb3909a085692a45165d1.Text = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(4324);
                else if (cb85e20875fd752b9a086036ebca0a429 == 21) cf358464b17ffb3909a085692a45165d1.Text = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8651);

                cd82265823433df47ed3ba7022e9f1095 = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2095);

                c78ca372a467e3451c04b51ebdb55478b.Visible = false;
                c3037233f9825316c32b8b80a00a510ab.Enabled = false;


                c144c03d471ecdc45ab6e4b24bc55a544.Visible = false;
                c3372450a2779d60dccf3962bdb420374.Visible = false;
                cf2f0be3846e953e27808c57165d5a609.Visible = false;
                cf358464b17ffb3909a085692a45165d1.Visible = true;
                c7b8857b97b0ee3a3ed14153cb5f3ff14.Visible = true;
                c40e5fa3a0a5160cb145ea41dc83ee31f.Visible = true;
                ca2eaf95a84816ea85477826ddd7b30e7.Visible = true;
                var now = DateTime.Now;

                var dtString = now.ToString(A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2062));

                c3372450a2779d60dccf3962bdb420374.Text = dtString;
                cfd878ba55c6b405e067e29ae73f58cb0.Enabled = false;
                return;
            }

            if (cb85e20875fd752b9a086036ebca0a429 == 16)
            {
                c144c03d471ecdc45ab6e4b24bc55a544.Visible = true;
                c3372450a2779d60dccf3962bdb420374.Visible = true;
                cf2f0be3846e953e27808c57165d5a609.Visible = true;
                cf358464b17ffb3909a085692a45165d1.Visible = false;
                c7b8857b97b0ee3a3ed14153cb5f3ff14.Visible = false;
                c40e5fa3a0a5160cb145ea41dc83ee31f.Visible = false;
                ca2eaf95a84816ea85477826ddd7b30e7.Visible = false;
                c78ca372a467e3451c04b51ebdb55478b.Visible = false;
                c3037233f9825316c32b8b80a00a510ab.Enabled = false;

                c3372450a2779d60dccf3962bdb420374.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                cd0d88bcc26b207c1fdcedf25299e4f39.InitialDirectory = c3372450a2779d60dccf3962bdb420374.Text;

                cd82265823433df47ed3ba7022e9f1095 = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2376);

                var now = DateTime.Now;

                var dtString = now.ToString(A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2062));

                var converted = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8574) + dtString;

                cd0d88bcc26b207c1fdcedf25299e4f39.FileName = converted;

                cd0d88bcc26b207c1fdcedf25299e4f39.Filter = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8700);

                c3372450a2779d60dccf3962bdb420374.Text = c3372450a2779d60dccf3962bdb420374.Text +
                    A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2133) + converted +
                    A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8731);


                cfd878ba55c6b405e067e29ae73f58cb0.Enabled = false;
                return;
            }

            c3037233f9825316c32b8b80a00a510ab.Enabled = true;

            c144c03d471ecdc45ab6e4b24bc55a544.Visible = true;
            c3372450a2779d60dccf3962bdb420374.Visible = true;
            cf2f0be3846e953e27808c57165d5a609.Visible = true;
            cf358464b17ffb3909a085692a45165d1.Visible = false;
            c7b8857b97b0ee3a3ed14153cb5f3ff14.Visible = false;
            c40e5fa3a0a5160cb145ea41dc83ee31f.Visible = false;
            ca2eaf95a84816ea85477826ddd7b30e7.Visible = false;

            if (cb85e20875fd752b9a086036ebca0a429 == 18)
            {
                cfd878ba55c6b405e067e29ae73f58cb0.Enabled = false;

                c78ca372a467e3451c04b51ebdb55478b.Visible = false;
                c7dec54145e855cbd63d7fd0429ebb942 = false;

                cf2f0be3846e953e27808c57165d5a609.Visible = false;
                c3037233f9825316c32b8b80a00a510ab.Enabled = false;

                var WinDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                WinDir += A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8740);

                if (Directory.Exists(WinDir) == false)
                {

                    var ss = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2160);
                    var buttons = MessageBoxButtons.OK;
                    DialogResult result = MessageBox.Show(ss, c4e761ee157bef7935ca7ac1285056997, buttons, MessageBoxIcon.Warning);
                    return;
                }

                cd82265823433df47ed3ba7022e9f1095 = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2095);

                DirectoryInfo dirInfo = new DirectoryInfo(WinDir);

                string psCompleteLotusPath = string.Empty;

                foreach (DirectoryInfo di in dirInfo.EnumerateDirectories())
                {
                    if (di.Name.EndsWith(A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8783)))
                    {
                        psCompleteLotusPath = di.FullName;
                        break;
                    }
                }

                if (psCompleteLotusPath.Length > 0)
                {
                    c7dec54145e855cbd63d7fd0429ebb942 = true;


                    psCompleteLotusPath += A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8800);
                    c0d94c14b68e8b8b3c2dbc12bafbca74a = psCompleteLotusPath;
                    c3372450a2779d60dccf3962bdb420374.Text = c0d94c14b68e8b8b3c2dbc12bafbca74a;
                }
                else
                {
                    var ss = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(8839);
                    var buttons = MessageBoxButtons.OK;
                    DialogResult result = MessageBox.Show(ss, c4e761ee157bef7935ca7ac1285056997, buttons, MessageBoxIcon.Warning);
                }


                return;
            }

            if (cb85e20875fd752b9a086036ebca0a429 == 6 || cb85e20875fd752b9a086036ebca0a429 == 12 || cb85e20875fd752b9a086036ebca0a429 == 13 || cb85e20875fd752b9a086036ebca0a429 == 14 || cb85e20875fd752b9a086036ebca0a429 == 17)
            {
                c3037233f9825316c32b8b80a00a510ab.Enabled = false;

                c78ca372a467e3451c04b51ebdb55478b.Visible = false;
            }
            else
            {
                c3037233f9825316c32b8b80a00a510ab.Enabled = true;

                c78ca372a467e3451c04b51ebdb55478b.Visible = true;
            }


            if (cb85e20875fd752b9a086036ebca0a429 == 20)
                c78ca372a467e3451c04b51ebdb55478b.Visible = false;

            if (c78ca372a467e3451c04b51ebdb55478b.Checked == true)
            {
                int iLastBackSlashInUploadPath = strSourceDirectory.ToString().LastIndexOf('\\');

                if (iLastBackSlashInUploadPath != -1)
                {
                    c3372450a2779d60dccf3962bdb420374.Text = strSourceDirectory.Substring(0, iLastBackSlashInUploadPath);
                }
                else c3372450a2779d60dccf3962bdb420374.Text = strSourceDirectory;

                cd82265823433df47ed3ba7022e9f1095 = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2095);
                cf2f0be3846e953e27808c57165d5a609.Enabled = false;
            }
            else
            {
                var now = DateTime.Now;

                var dtString = now.ToString(A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2062));


                string strDesktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                strDesktop += A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(9007) + dtString;

                c3372450a2779d60dccf3962bdb420374.Text = strDesktop;
                cd82265823433df47ed3ba7022e9f1095 = A.c5176883a3a718efb5f7bfd07dd257470.c5ed93e3ffecfb9d3844cd3d8d399ee98(2095);
            }

        }


        private void comboBoxPstVersion_SelectedIndexChanged(object sender, EventArgs e)
        {

            c1c86cdbaf3f5703672ec92a198eba6f9 = c3037233f9825316c32b8b80a00a510ab.SelectedIndex;
        }
    }
}
