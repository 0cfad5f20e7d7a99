/*
 * Runs a level editor as a tool window beside the game. When the window is shown, it empties the
 * world, switches the game into editor mode, fills a tree with the concrete serializable
 * GameObject types grouped by namespace, and hooks the game control's mouse events and the
 * keyboard. Mouse positions are turned into world cells and handed to the selected drawing tool,
 * which paints m_CurrentObject; a null type erases. Arrow keys scroll the editor camera. Closing
 * the window unhooks the same handlers and returns the game to paused play.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Linq;

using BDGame.World;
using BDCore;
using BDCore.Helpers;

namespace BDGame.Helpers
{
    internal class Editor : Form
    {
        /// <summary>
        /// Tells MouseControl which phase of a press it is handling, so tools can act on press,
        /// drag or release.
        /// </summary>
        private enum eMouseState
        {
            Down = 0, Up = 1, Moving = 2
        }

        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private Button bSave;
        private Button bLoad;
        private Button bNew;
        private TreeView bObjects;
        private RadioButton bCursor;
        private RadioButton bFill;
        private RadioButton bRectSolid;
        private RadioButton bRect;
        private RadioButton bPixel;
        private Label bObj;

        /// <summary>
        /// The object type painted by every tool. Null means erase. It is set from the tree or by
        /// right-click picking.
        /// </summary>
        Type m_CurrentObject;

        /// <summary>
        /// Cell where a rectangle drag began. It is stored on press and read on release, so it
        /// survives between the two events.
        /// </summary>
        Point m_RectBegin = Point.Empty;

        public Editor()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Editor));
            this.groupBox1 = new GroupBox();
            this.bObj = new Label();
            this.bFill = new RadioButton();
            this.bRectSolid = new RadioButton();
            this.bRect = new RadioButton();
            this.bPixel = new RadioButton();
            this.bCursor = new RadioButton();
            this.groupBox2 = new GroupBox();
            this.bObjects = new TreeView();
            this.groupBox3 = new GroupBox();
            this.bSave = new Button();
            this.bLoad = new Button();
            this.bNew = new Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.bObj);
            this.groupBox1.Controls.Add(this.bFill);
            this.groupBox1.Controls.Add(this.bRectSolid);
            this.groupBox1.Controls.Add(this.bRect);
            this.groupBox1.Controls.Add(this.bPixel);
            this.groupBox1.Controls.Add(this.bCursor);
            this.groupBox1.Location = new Point(2, 44);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(233, 42);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Drawing Tools";
            // 
            // bObj
            // 
            this.bObj.AutoEllipsis = true;
            this.bObj.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.bObj.Location = new Point(148, 10);
            this.bObj.Name = "bObj";
            this.bObj.Size = new Size(80, 28);
            this.bObj.TabIndex = 11;
            this.bObj.Text = "-";
            this.bObj.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // bFill
            // 
            this.bFill.Appearance = Appearance.Button;
            this.bFill.BackColor = Color.Gray;
            this.bFill.FlatStyle = FlatStyle.Flat;
            this.bFill.Image = global::BDGame.Properties.Resources.filler;
            this.bFill.Location = new Point(120, 14);
            this.bFill.Name = "bFill";
            this.bFill.Size = new Size(23, 23);
            this.bFill.TabIndex = 10;
            this.bFill.TextImageRelation = TextImageRelation.ImageAboveText;
            this.bFill.UseVisualStyleBackColor = false;
            // 
            // bRectSolid
            // 
            this.bRectSolid.Appearance = Appearance.Button;
            this.bRectSolid.BackColor = Color.Gray;
            this.bRectSolid.FlatStyle = FlatStyle.Flat;
            this.bRectSolid.Image = global::BDGame.Properties.Resources.rectSolid;
            this.bRectSolid.Location = new Point(91, 14);
            this.bRectSolid.Name = "bRectSolid";
            this.bRectSolid.Size = new Size(23, 23);
            this.bRectSolid.TabIndex = 9;
            this.bRectSolid.TextImageRelation = TextImageRelation.ImageAboveText;
            this.bRectSolid.UseVisualStyleBackColor = false;
            // 
            // bRect
            // 
            this.bRect.Appearance = Appearance.Button;
            this.bRect.BackColor = Color.Gray;
            this.bRect.FlatStyle = FlatStyle.Flat;
            this.bRect.Image = global::BDGame.Properties.Resources.rectBorder;
            this.bRect.Location = new Point(62, 14);
            this.bRect.Name = "bRect";
            this.bRect.Size = new Size(23, 23);
            this.bRect.TabIndex = 8;
            this.bRect.TextImageRelation = TextImageRelation.ImageAboveText;
            this.bRect.UseVisualStyleBackColor = false;
            // 
            // bPixel
            // 
            this.bPixel.Appearance = Appearance.Button;
            this.bPixel.BackColor = Color.Gray;
            this.bPixel.Checked = true;
            this.bPixel.FlatStyle = FlatStyle.Flat;
            this.bPixel.Image = global::BDGame.Properties.Resources.pixeler;
            this.bPixel.Location = new Point(33, 14);
            this.bPixel.Name = "bPixel";
            this.bPixel.Size = new Size(23, 23);
            this.bPixel.TabIndex = 8;
            this.bPixel.TabStop = true;
            this.bPixel.TextImageRelation = TextImageRelation.ImageAboveText;
            this.bPixel.UseVisualStyleBackColor = false;
            // 
            // bCursor
            // 
            this.bCursor.Appearance = Appearance.Button;
            this.bCursor.BackColor = Color.Gray;
            this.bCursor.FlatStyle = FlatStyle.Flat;
            this.bCursor.Image = global::BDGame.Properties.Resources.pointer;
            this.bCursor.Location = new Point(6, 14);
            this.bCursor.Name = "bCursor";
            this.bCursor.Size = new Size(23, 23);
            this.bCursor.TabIndex = 7;
            this.bCursor.UseVisualStyleBackColor = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.bObjects);
            this.groupBox2.Location = new Point(2, 87);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(232, 289);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Game Objects";
            // 
            // bObjects
            // 
            this.bObjects.Dock = DockStyle.Fill;
            this.bObjects.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.bObjects.FullRowSelect = true;
            this.bObjects.HideSelection = false;
            this.bObjects.Indent = 15;
            this.bObjects.Location = new Point(3, 16);
            this.bObjects.Name = "bObjects";
            this.bObjects.Size = new Size(226, 270);
            this.bObjects.TabIndex = 0;
            this.bObjects.AfterSelect += new TreeViewEventHandler(this.bObjects_AfterSelect);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox3.Controls.Add(this.bSave);
            this.groupBox3.Controls.Add(this.bLoad);
            this.groupBox3.Controls.Add(this.bNew);
            this.groupBox3.Location = new Point(2, 0);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(233, 44);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Level";
            // 
            // bSave
            // 
            this.bSave.Image = global::BDGame.Properties.Resources.saveHS;
            this.bSave.Location = new Point(157, 15);
            this.bSave.Name = "bSave";
            this.bSave.Size = new Size(70, 23);
            this.bSave.TabIndex = 2;
            this.bSave.Text = "Save";
            this.bSave.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.bSave.UseVisualStyleBackColor = true;
            this.bSave.Click += new EventHandler(this.bSave_Click);
            // 
            // bLoad
            // 
            this.bLoad.Image = global::BDGame.Properties.Resources.OpenSelectedItemHS;
            this.bLoad.Location = new Point(81, 15);
            this.bLoad.Name = "bLoad";
            this.bLoad.Size = new Size(70, 23);
            this.bLoad.TabIndex = 1;
            this.bLoad.Text = "Load";
            this.bLoad.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.bLoad.UseVisualStyleBackColor = true;
            this.bLoad.Click += new EventHandler(this.bLoad_Click);
            // 
            // bNew
            // 
            this.bNew.Image = global::BDGame.Properties.Resources.NewDocumentHS;
            this.bNew.Location = new Point(5, 15);
            this.bNew.Name = "bNew";
            this.bNew.Size = new Size(70, 23);
            this.bNew.TabIndex = 0;
            this.bNew.Text = "New";
            this.bNew.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.bNew.UseVisualStyleBackColor = true;
            this.bNew.Click += new EventHandler(this.bNew_Click);
            // 
            // Editor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(237, 377);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Editor";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Boulderdash - Editor";
            this.TopMost = true;
            this.Load += new EventHandler(this.Editor_Load);
            this.Shown += new EventHandler(this.Editor_Shown);
            this.FormClosing += new FormClosingEventHandler(this.Editor_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void Editor_Shown(object sender, EventArgs e)
        {            
            // The world is emptied before editing starts, and m_Drawing is reset so a stale drag
            // cannot paint.
            Game.World.Unload();
            Game.Mode = eGameMode.Editor;
            m_Drawing = false;

            bObjects.ImageList = new ImageList();
            bObjects.ImageList.Images.Add(ResourceMgr.OptionsHS);
            bObjects.ImageList.Images.Add(ResourceMgr.ThumbnailView);

            TreeNode tn = bObjects.Nodes.Add("root", "BD", 1, 1);

            // This node's key is the empty string, which bObjects_AfterSelect turns into a null
            // type, so selecting it picks the eraser.
            tn.Nodes.Add("", "[Empty]", 0, 0);

            Type baseType = typeof(GameObject);
            foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
                if(baseType.IsAssignableFrom(t) && !t.IsAbstract && t.IsSerializable)
                {
                    string name = t.Name;
                    // Strips the base type's namespace prefix. A type one level deeper, such as a
                    // suffix ".Stones", leaves ".Stones"; the split then drops the empty leading
                    // entry and files the type under a "Stones" folder.
                    string ns = t.Namespace.Remove(0, baseType.Namespace.Length);

                    TreeNode folder = tn;
                    foreach (string part in ns.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!folder.Nodes.ContainsKey(part))
                            folder.Nodes.Add(part, part, 1, 1);
                        folder = folder.Nodes[part];
                    }

                    // The node key is the full type name, which bObjects_AfterSelect resolves back
                    // into a Type.
                    folder.Nodes.Add(t.FullName, name, 0, 0);
                }            

            tn.Expand();

            // These subscriptions must match the removals in Editor_FormClosing, or the handlers
            // would keep firing after the window closes.
            Core.GameControl.MouseDown += GameMouseDown;
            Core.GameControl.MouseMove += GameMouseMove;
            Core.GameControl.MouseUp += GameMouseUp;
            Keyboard.KeyPress += GameKey;
        }        

        private void Editor_FormClosing(object sender, FormClosingEventArgs e)
        {
            Keyboard.KeyPress -= GameKey;

            Core.GameControl.MouseDown -= GameMouseDown;
            Core.GameControl.MouseMove -= GameMouseMove;
            Core.GameControl.MouseUp -= GameMouseUp;
            Game.Mode = eGameMode.Play;
            Game.Paused = true;

            // The world is prepared again for play only after the mode is back to Play and the
            // game is paused.
            Game.World.Prepare();
        }

        /// <summary>
        /// True between a press and its release, so moves without a held button are ignored.
        /// </summary>
        bool m_Drawing = false;

        void GameMouseUp(object sender, MouseEventArgs e)
        {
            m_Drawing = false;
            MouseControl(e.Location, eMouseState.Up, e.Button);
        }

        void GameMouseMove(object sender, MouseEventArgs e)
        {
            if(m_Drawing)
                MouseControl(e.Location, eMouseState.Moving, e.Button);
        }

        void GameMouseDown(object sender, MouseEventArgs e)
        {
            m_Drawing = true;
            // Each press gives the game control focus back from the editor window.
            Core.GameControl.Focus();
            MouseControl(e.Location, eMouseState.Down, e.Button);            
        }

        void MouseControl(Point c, eMouseState s, MouseButtons but)
        {
            // Ignores points outside the viewport's pixel area, whose top edge is shifted down by
            // VIEWPORT_OFFSET_Y.
            if (c.X < 0 || c.Y < Game.VIEWPORT_OFFSET_Y || 
                c.X > Game.ViewportPixelsX || 
                c.Y > Game.VIEWPORT_OFFSET_Y + Game.ViewportPixelsY)
                return;

            // Turns pixels into a world cell. For example, a point 3.5 tile widths from the left,
            // with the viewport's first column at 10, lands in column 13.
            int x = c.X / Tile.TILE_WIDTH + Game.EditorLastViewport.X;
            int y = (c.Y - Game.VIEWPORT_OFFSET_Y) / Tile.TILE_HEIGHT + Game.EditorLastViewport.Y;

            // The viewport can show cells past the world's edge, and these are skipped.
            if (x < 0 || y < 0 || x >= Game.World.Width || y >= Game.World.Height)
                return;

            // we are working inside the field
            if (but == MouseButtons.Right)
            {
                // object picking
                if (s == eMouseState.Down)
                {
                    GameObject o = Game.World[x, y];
                    m_CurrentObject = o == null ? null : o.GetType();

                    UpdateCurObject();
                }

                return;
            }

            if (bCursor.Checked)
                return;

            // The pixel tool paints on press and while dragging, but not on release.
            if (bPixel.Checked && s != eMouseState.Up)
                DrawTile(x, y);

            if ((bRect.Checked || bRectSolid.Checked))
            {
                if (s == eMouseState.Down)
                    m_RectBegin = new Point(x, y);

                if (s == eMouseState.Up)
                {
                    // Normalises the corners so dragging in any direction works. Starting at (5,2)
                    // and releasing at (3,4) covers columns 3–5 and rows 2–4: 9 cells when solid,
                    // 8 for the outline. A release outside the field returns early, so nothing is
                    // drawn.
                    int x1 = Math.Min(x, m_RectBegin.X);
                    int y1 = Math.Min(y, m_RectBegin.Y);
                    int x2 = Math.Max(x, m_RectBegin.X);
                    int y2 = Math.Max(y, m_RectBegin.Y);

                    for (int cx = x1; cx <= x2; cx++)
                        for (int cy = y1; cy <= y2; cy++)
                        {
                            // Solid mode paints every cell; outline mode paints only cells on the
                            // four edges.
                            if (!bRect.Checked || cx == x1 || cx == x2 || cy == y1 || cy == y2)
                                DrawTile(cx, cy);
                        }
                }
            }

            if (bFill.Checked && s == eMouseState.Down)
            {
                GameObject o = Game.World[x, y];
                // Skips filling when the clicked cell already holds the current type. Otherwise
                // each painted cell would still match the fill target and the fill would never
                // finish.
                if (!CompareTiles(o, m_CurrentObject))
                    FloodFill(o == null ? null : o.GetType(), x, y);
            }
        }

        /// <summary>
        /// Breadth-first fill using a list as a queue. It paints every cell that can be reached
        /// through the four neighbours and matches bottom. It depends on DrawTile changing each
        /// cell so that it stops matching; duplicate queue entries are harmless because every entry
        /// is checked again.
        /// </summary>
        private void FloodFill(Type bottom, int x, int y)
        {
            List <Point> open = new List<Point>();
            open.Add(new Point(x, y));

            while (open.Count > 0)
            {
                Point cur = open[0];
                open.RemoveAt(0);

                if (cur.X < 0 || cur.Y < 0 || cur.X >= Game.World.Width || cur.Y >= Game.World.Height)
                    continue;

                GameObject o = Game.World[cur.X, cur.Y];
                if (CompareTiles(o, bottom))
                {
                    DrawTile(cur.X, cur.Y);
                    open.Add(new Point(cur.X - 1, cur.Y));
                    open.Add(new Point(cur.X + 1, cur.Y));
                    open.Add(new Point(cur.X, cur.Y - 1));
                    open.Add(new Point(cur.X, cur.Y + 1));
                }
            }
        }

        /// <summary>
        /// Exact type match, so a subclass does not match its base. A null type matches only an
        /// empty cell.
        /// </summary>
        private static bool CompareTiles(GameObject a, Type b)
        {
            if (b == null && a == null)
                return true;

            if (a == null || b == null)
                return false;

            return a.GetType().Equals(b);
        }

        /// <summary>
        /// A null current type clears the cell directly. Any other type is placed through
        /// World.AddEditor.
        /// </summary>
        private void DrawTile(int x, int y)
        {
            if (m_CurrentObject == null)
            {
                Game.World[x, y] = null;
                return;
            }

            Game.World.AddEditor(m_CurrentObject, x, y);
        }
      
        /// <summary>
        /// Escape closes the editor. Each arrow press moves the camera by 10 tiles, then the
        /// position is bounded between 0 and one tile past the world's far edge minus the viewport
        /// size.
        /// </summary>
        void GameKey(object sender, PreviewKeyDownEventArgs e)
        {
            int movex = 0, movey = 0;

            if (e.KeyCode == Keys.Escape)
            {
                Close();
                return;
            }

            if (e.KeyCode == Keys.Left)
                movex--;

            if (e.KeyCode == Keys.Right)
                movex++;

            if (e.KeyCode == Keys.Up)
                movey--;

            if (e.KeyCode == Keys.Down)
                movey++;

            Point p = Game.EditorCamera;
            Game.EditorCamera = new Point(p.X + movex * 10 * Tile.TILE_WIDTH, Game.EditorCamera.Y + movey * 10 * Tile.TILE_HEIGHT);
            p = Game.EditorCamera;
            Game.EditorCamera = new Point(
                Utils.Bound(p.X, 0, (Game.World.Width + 1) * Tile.TILE_WIDTH - Game.ViewportPixelsX),
                Utils.Bound(Game.EditorCamera.Y, 0, (Game.World.Height + 1) * Tile.TILE_HEIGHT - Game.ViewportPixelsY));
        }

        private void bNew_Click(object sender, EventArgs e)
        {
            // The dialog is modal, and focus then returns to the game control.
            new NewMap().ShowDialog(this);
            Core.GameControl.Focus();
        }

        private void bLoad_Click(object sender, EventArgs e)
        {
            Game.ShowLoadDialog();
        }

        private void bSave_Click(object sender, EventArgs e)
        {
            Game.ShowSaveDialog();
        }

        private void bObjects_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Folder and root nodes have keys that name no type. Assembly.GetType returns null for
            // them, so selecting a folder also selects the eraser.
            m_CurrentObject = string.IsNullOrEmpty(e.Node.Name) ? 
                null :
                Assembly.GetExecutingAssembly().GetType(e.Node.Name);

            UpdateCurObject();
        }

        private void UpdateCurObject()
        {
            // Shows "-" when erasing, otherwise the short type name.
            bObj.Text = m_CurrentObject == null ? "-" : m_CurrentObject.Name;
        }

        private void Editor_Load(object sender, EventArgs e)
        {
            // Places the window in the bottom-right corner of the primary screen's working area.
            Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - Width,
                    Screen.PrimaryScreen.WorkingArea.Height - Height);
        }
    }
}
