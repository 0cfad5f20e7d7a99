/*
 * Modal dialog that asks for a map name, width and height, and builds a new level from them. On
 * load it fills in the viewport tile counts as default sizes. On Create it checks the name and the
 * numbers, and builds a Level whose outer ring of tiles is all walls. It then passes the level to
 * Game.LoadLevel and closes, and the game shows that level in place of the current one.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BDGame.World;
using BDGame.World.Solids;

namespace BDGame.Helpers
{

    /// <summary>
    /// Summary description for NewMap.
    /// </summary>
    internal class NewMap : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The bWidth, bHeight and bName boxes supply the input that bCreate_Click reads; the
        /// labels are only captions.
        /// </summary>
        private TextBox bWidth;
        private Label label1;
        private Button bCancel;
        private Button bCreate;
        private Label label2;
        private TextBox bHeight;
        private Label label3;
        private TextBox bName;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Vom Windows Form Designer generierter Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            bWidth = new TextBox();
            label1 = new Label();
            bCancel = new Button();
            bCreate = new Button();
            label2 = new Label();
            bHeight = new TextBox();
            label3 = new Label();
            bName = new TextBox();
            SuspendLayout();
            // 
            // bWidth
            // 
            bWidth.Location = new System.Drawing.Point(56, 6);
            bWidth.Name = "bWidth";
            bWidth.Size = new System.Drawing.Size(53, 20);
            bWidth.TabIndex = 1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(38, 13);
            label1.TabIndex = 1;
            label1.Text = "Width:";
            // 
            // bCancel
            // 
            bCancel.DialogResult = DialogResult.Cancel;
            bCancel.Location = new System.Drawing.Point(140, 61);
            bCancel.Name = "bCancel";
            bCancel.Size = new System.Drawing.Size(75, 23);
            bCancel.TabIndex = 4;
            bCancel.Text = "C&ancel";
            bCancel.UseVisualStyleBackColor = true;
            // 
            // bCreate
            // 
            bCreate.DialogResult = DialogResult.OK;
            bCreate.Location = new System.Drawing.Point(15, 61);
            bCreate.Name = "bCreate";
            bCreate.Size = new System.Drawing.Size(75, 23);
            bCreate.TabIndex = 3;
            bCreate.Text = "&Create!";
            bCreate.UseVisualStyleBackColor = true;
            bCreate.Click += new EventHandler(bCreate_Click);
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(115, 9);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(41, 13);
            label2.TabIndex = 5;
            label2.Text = "Height:";
            // 
            // bHeight
            // 
            bHeight.Location = new System.Drawing.Point(162, 6);
            bHeight.Name = "bHeight";
            bHeight.Size = new System.Drawing.Size(53, 20);
            bHeight.TabIndex = 2;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 36);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(38, 13);
            label3.TabIndex = 7;
            label3.Text = "Name:";
            // 
            // bName
            // 
            bName.Location = new System.Drawing.Point(56, 33);
            bName.Name = "bName";
            bName.Size = new System.Drawing.Size(159, 20);
            bName.TabIndex = 0;
            // 
            // NewMap
            // 
            AcceptButton = bCreate;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = bCancel;
            ClientSize = new System.Drawing.Size(227, 89);
            Controls.Add(label3);
            Controls.Add(bName);
            Controls.Add(label2);
            Controls.Add(bHeight);
            Controls.Add(bCreate);
            Controls.Add(bCancel);
            Controls.Add(label1);
            Controls.Add(bWidth);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            Name = "NewMap";
            ShowInTaskbar = false;
            Text = "Boulderdash - New Map";
            Load += new EventHandler(NewMap_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        public NewMap()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the form loads, so the sizes are reset to the viewport dimensions and the
        /// name box is cleared.
        /// </summary>
        private void NewMap_Load(object sender, EventArgs e)
        {
            bWidth.Text = Game.ViewportTilesX.ToString();
            bHeight.Text = Game.ViewportTilesY.ToString();
            bName.Text = "";
        }

        private void bCreate_Click(object sender, EventArgs e)
        {
            // An empty name shows an error and returns before any parsing or level creation.
            if (string.IsNullOrEmpty(bName.Text))
            {
                MessageBox.Show("Please specify a map name!", "Error");
                return;
            }
            int w, h;
            try
            {
                // Non-numeric text throws FormatException, a number too large for an int
                // OverflowException; both are reported below and nothing is created then.
                w = int.Parse(bWidth.Text);
                h = int.Parse(bHeight.Text);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                MessageBox.Show("Please specify integrals!", "Error");
                return;
            }
            var level = new Level(w, h, bName.Text);
            // Fills the top row and the bottom row across the full width, corners included.
            for (int x = 0; x < level.Width; x++)
            {
                level.AddEditor(new Wall(x, 0));
                level.AddEditor(new Wall(x, level.Height - 1));
            }
            // Runs from 1 to Height-2 so the corners already placed by the first loop are not
            // added again; a 4x3 level gets 8 row walls plus 2 side walls, 10 in all.
            for (int y = 1; y < level.Height - 1; y++)
            {
                level.AddEditor(new Wall(0, y));
                level.AddEditor(new Wall(level.Width - 1, y));
            }
            // The level is loaded before Close, so the caller sees the new map once the dialog is
            // gone.
            Game.LoadLevel(level);
            Close();
        }
    }
}
