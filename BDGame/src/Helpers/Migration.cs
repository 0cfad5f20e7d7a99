/*
 * Converts level files through a plain-text form: MigrateMap writes, next to each map, a
 * "<map>.migrate" file with a Stage header, the file path, name, size and one "O=x,y,TypeName"
 * line per occupied cell. ReMigrateMap reads such a file back, rebuilds a Level by creating each
 * object by its short type name, and saves it over the path recorded in File. The text is the only
 * link between the two halves.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using BDGame.World;
using BDGame.World.Items;
using System.Windows.Forms;

namespace BDGame.Helpers {
    public static class Migration {
        public const int STAGE = 3;

        public static void MigrateMaps() {
            String[] files = Directory.GetFiles("maps", "*.bdm", SearchOption.AllDirectories);
            foreach(var f in files)
                MigrateMap(f);
        }

        public static void MigrateMap(String level) {
            Level lvl = Level.Load(level);
            if(lvl == null)
                return;

            // The text file sits beside the map with ".migrate" appended, e.g.
            // "maps/a.bdm.migrate".
            using(var tw = new StreamWriter(new FileStream(level + ".migrate", FileMode.Create, FileAccess.Write))) {
                tw.WriteLine("Stage=" + STAGE);
                tw.WriteLine("File=" + lvl.FileName);
                tw.WriteLine("Name=" + lvl.Name);
                tw.WriteLine("Width=" + lvl.Width);
                tw.WriteLine("Height=" + lvl.Height);
                for(int i = 0; i < lvl.Width; i++)
                    for(int j = 0; j < lvl.Height; j++) {
                        GameObject o = lvl[i, j];
                        if(o == null)
                            continue;
                        // Only the short type name is written; FindType matches on that same name
                        // when reading back.
                        tw.WriteLine("O=" + i + "," + j + "," + o.GetType().Name);
                    }
                tw.Flush();
            }
        }

        public static void ReMigrateMaps() {
            String[] files = Directory.GetFiles("maps", "*.migrate", SearchOption.AllDirectories);
            foreach(var f in files)
                ReMigrateMap(f);
        }

        public static void ReMigrateMap(String level) {
            String file = "";
            String name = "Unnamed Level";
            int width = 0, height = 0;

            Level lvl = null;
            using(var sr = new StreamReader(new FileStream(level, FileMode.Open, FileAccess.Read))) {
                while(!sr.EndOfStream) {
                    String line = sr.ReadLine();

                    if(line.Contains("=")) {
                        // Splitting at the first '=' only keeps any '=' inside a level name.
                        var ps = line.Split(new char[] {'='}, 2);
                        String pn = ps[0], pv = ps[1];

                        switch(pn) {
                        case "Stage":
                            // A file from a higher stage stops the whole file and nothing is
                            // saved; otherwise the continue moves on to the next line.
                            if(Int32.Parse(pv) <= STAGE)
                                continue;
                            MessageBox.Show("Cannot migrate downwards!", "Skipping " + level);
                            return;
                        case "File":
                            file = pv;
                            break;
                        case "Name":
                            name = pv;
                            break;
                        case "Width":
                            width = Int32.Parse(pv);
                            break;
                        case "Height":
                            height = Int32.Parse(pv);
                            break;
                        case "O":
                            // The level is created at the first object line, so Width, Height and
                            // Name must come before it; a file without object lines saves nothing.
                            if(lvl == null)
                                lvl = new Level(width, height, name);

                            var pvs = pv.Split(new char[] {','}, 3);
                            int i = Int32.Parse(pvs[0]);
                            int j = Int32.Parse(pvs[1]);
                            String o = pvs[2];

                            Type t = FindType(o);
                            // Cells whose type is not found stay empty.
                            if(t != null)
                                lvl.AddEditor(t, i, j);
                            break;
                        }
                    }
                }
            }
            //overriding the original file
            if(lvl != null)
                lvl.Save(file);
        }

        private static Type FindType(String obj) {
            // The old name "DynamiteItem" maps to Dynamite.
            if(obj == "DynamiteItem")
                return typeof(Dynamite);

            Type t = typeof(GameObject);
            foreach(var type in Assembly.GetExecutingAssembly().GetTypes()) {
                // Returns the first concrete, [Serializable] GameObject subclass in this assembly
                // whose short name matches exactly.
                if (type.IsAbstract || !type.IsSerializable || !t.IsAssignableFrom(type) || type.Name != obj) continue;
                return type;
            }
            MessageBox.Show(obj, "No compatible Type found");
            return null;
        }
    }
}
