// Stand-in for the BulletMLLib interpreter. It reads a small BulletML subset: the fire elements of the
// top action, each with a direction in degrees relative to the heading and a speed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BulletMLLib
{
    public static class GameManager
    {
        public static Func<float> GameDifficulty { get; set; }
    }

    public class BulletPattern
    {
        public class Fire
        {
            public float Direction { get; set; }
            public float Speed { get; set; }
        }

        public List<Fire> Fires { get; private set; }

        public BulletPattern()
        {
            Fires = new List<Fire>();
        }

        public void ParseXML(string strFile)
        {
            XElement top = XDocument.Load(strFile).Root.Elements("action").First(action => (string)action.Attribute("label") == "top");
            foreach (XElement fire in top.Elements("fire"))
            {
                Fires.Add(new Fire { Direction = (float)fire.Element("direction"), Speed = (float)fire.Element("speed") });
            }
        }
    }
}
