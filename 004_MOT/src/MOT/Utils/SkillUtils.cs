/*
 * Treats skill strings as positional flags, where '1' at index i means skill bit i is set.
 * Initialize turns a skill query list into a static model of names and bit sets; GetSkillsAsString
 * uses that model to list the names sharing a bit with a given string, while GetSkills compares
 * against SmallStuffSync.Skills instead.
 */
using EvviRel.AppBase.Utilities;
using MOT.Storage;
using MOT.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using ch.evvirel.mlogistics.core;
using MOT.Sql.sync;

namespace MOT.Utils
{
    public class SkillInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// Indexes of the '1' characters in the skill's flag string.
        /// </summary>
        public Set<int> Mask { get; set; } = new Set<int>();
    }

    public class SkillUtils
    {
        static List<SkillInfo> model = new List<SkillInfo>();

        public static void Initialize(QueryList<QrSkills> sklls)
        {
            List<SkillInfo> newModel = new List<SkillInfo>();

            foreach (QrSkills w in sklls)
            {
                SkillInfo wi = new SkillInfo();
                wi.Name = w.NAME;
                for (int i = 0; i < w.SKILLS.Length; ++i)
                {
                    if (w.SKILLS[i] == '1')
                    {
                        wi.Mask.Add(i);
                    }
                }

                newModel.Add(wi);
            }

            // The new list replaces the old one in a single assignment, so readers see either the
            // whole old model or the whole new one.
            model = newModel;
        }

        public static List<QrSkills> GetSkills(string strSkill)
        {
            List<QrSkills> list = new List<QrSkills>();
            foreach (var ws in SmallStuffSync.Skills.ToArray())
            {
                // Skills with a null or empty flag string are skipped.
                if (ws.SKILLS == null || ws.SKILLS == string.Empty)
                    continue;

                // Positions are compared only up to the shorter of the two strings; a match needs
                // '1' in both at the same index.
                for (int i = 0; i < ws.SKILLS.Length && i < strSkill.Length; ++i)
                {
                    if (ws.SKILLS[i] == '1' && strSkill[i] == '1')
                    {
                        list.Add(ws);
                    }
                }
            }

            return list;
        }

        public static String GetSkillsAsString(string strSkill)
        {
            // Null input gives an empty string rather than an exception.
            if (strSkill == null)
                return "";


            SkillInfo good = new SkillInfo();
            for (int i = 0; i < strSkill.Length; ++i)
            {
                if (strSkill[i] == '1')
                {
                    good.Mask.Add(i);
                }
            }

            String txt = "";

            // Iterates a copy of the model. Example: input "0110" against skill A "0100" (bit 1)
            // and skill B "0001" (bit 3) gives "A\n", since only A shares a bit.
            foreach (SkillInfo s in model.ToArray())
            {
                if (!s.Mask.Intersect(good.Mask).IsEmpty)
                {
                    txt += s.Name + "\n";
                }
            }

            return txt;

        }


    }
}
