/*
 * Turns a loaded show's cliplists into an XML catalog. CatalogAllCliplists walks a fixed range of
 * cliplist IDs, loads each one's state from the show and transforms it; the results are kept by
 * ID, so cataloguing the same ID again replaces the earlier entry. ToString wraps the stored
 * cliplists in a <dir> carrying the show's name and GUID. A clip whose track is below 1 becomes a
 * single <clip> with a native path; any other clip becomes a <multi_clip> with one child per
 * resolvable <setting>.
 */
using Components.UI.Config;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Modules2.ListMedia
{
    public class Session
    {
        /// <summary>
        /// Filled with a zero-based index, giving IDs such as "ClipList3".
        /// </summary>
        public static readonly string CliplistIDFormat = "ClipList{0}";
        public static readonly int NumCliplists = 16;
        private Config2.Show m_show = null;
        /// <summary>
        /// Keyed by cliplist ID; only non-null transforms are stored, and a later result for the
        /// same ID overwrites the earlier one.
        /// </summary>
        private Dictionary<string, XElement> m_cliplist_dictionary = new Dictionary<string, XElement>();

        public Session(Config2.Show show)
        {
            m_show = show;
        }

        public override string ToString()
        {
            XElement xlOut = new XElement("dir",
                new XAttribute("name", m_show.Name),
                new XAttribute("id", m_show.GUID)
                );
            foreach (XElement xl_cliplist in m_cliplist_dictionary.Values)
            {
                xlOut.Add(xl_cliplist);
            }
            return xlOut.ToString();
        }

        public void CatalogAllCliplists()
        {
            // Covers ClipList0 through ClipList15; IDs the show has no state for are skipped
            // because the transform returns null.
            for (int cliplist_id = 0; cliplist_id < NumCliplists; cliplist_id++)
            {
                string cliplistID = string.Format(CliplistIDFormat, (object)cliplist_id);
                CatalogCliplist(cliplistID);
            }
        }

        public void CatalogCliplist(string cl_ID)
        {
            XElement clXML = TransformCliplistXML(cl_ID);
            if(clXML!=null) m_cliplist_dictionary[cl_ID] = clXML;
        }

        public void CatalogCliplist(string cl_ID, XElement clElt)
        {
            XElement clXML = TransformCliplistXML(cl_ID, clElt);
            if (clXML != null) m_cliplist_dictionary[cl_ID] = clXML;
        }

        public XElement TransformCliplistXML(string cl_ID)
        {
            XElement clElt = m_show.LoadState(cl_ID);
            // No state for this ID: the null makes CatalogCliplist leave the dictionary untouched.
            if (clElt == null) return null;
            return TransformCliplistXML(cl_ID, clElt);
        }

        public XElement TransformCliplistXML(string cl_ID, XElement clElt)
        {
            // Convert each <clip> element to the path reported in the resource.clip.path attribute.

            String cliplistName = clElt.Attribute("name").Value;

            XElement xl_cliplist = new XElement("dir",
                new XAttribute("id", cl_ID), new XAttribute("name", cliplistName));

            IEnumerable<XElement> clips = clElt.Elements("clip");
            foreach (XElement xmlClip in clips)
            {
                // The try covers one clip, so a missing id, path or alias attribute, or a failed
                // cast, drops only that clip and the loop continues.
                try
                {
                    String id = xmlClip.Attribute("id").Value;

                    // Missing in or out default to -1 and a missing frame_rate to 0, so the check
                    // below skips such clips.
                    double clip_in_tc = xmlClip.Attribute("in") == null ? -1 : (double)xmlClip.Attribute("in");
                    double clip_out_tc = xmlClip.Attribute("out") == null ? -1 : (double)xmlClip.Attribute("out");
                    double frameRate = xmlClip.Attribute("frame_rate") == null ? 0 : (double)xmlClip.Attribute("frame_rate");

                    //if not in or out, or not framerate, exit */
                    if (clip_in_tc < 0 || clip_out_tc < 0 || frameRate < 1)
                    {
                        continue;
                    }

                    // With no start attribute, start equals in, so the start offset computed next
                    // is 0.
                    double start_tc = xmlClip.Attribute("start") == null ? clip_in_tc : (double)xmlClip.Attribute("start");

                    /* convert to frames */
                    long clipStartFrame = (long)((clip_in_tc - start_tc) * (double)10000000);
                    // Offsets are the time difference scaled by 10,000,000; for example in 12.5
                    // and start 10 give 25,000,000. An out of Double.MaxValue cannot be scaled
                    // into a long, so it maps to Int64.MaxValue.
                    long clipEndFrame;
                    if (clip_out_tc < Double.MaxValue) // SPECIAL INFINITE CASE!
                    {
                        clipEndFrame = (long)((clip_out_tc - start_tc) * (double)10000000);
                    }
                    else
                    {
                        clipEndFrame = Int64.MaxValue;
                    }

                    // An absent track becomes -1, which takes the single-clip branch.
                    int trackNumber = xmlClip.Attribute("track") == null ? -1 : (int)xmlClip.Attribute("track");
                    if (trackNumber < 1)
                    {
                        // Create a single clip.
                        // Get the source file path

                        string inpath = xmlClip.Attribute("path").Value;
                        // A null or empty result from TransformPath means the path could not be
                        // mapped, and the clip is left out.
                        inpath = TransformPath(inpath);
                        if (string.IsNullOrEmpty(inpath))
                        {
                            continue;
                        }


                        DateTime c_date = System.IO.File.GetCreationTime(inpath);

                        String comment = "";
                        XElement setting = xmlClip.Element("setting");
                        if (setting != null)
                        {
                            comment = setting.Attribute("alias").Value;
                        }

                        XElement clip = new XElement("clip",
                            new XAttribute("id", id), new XAttribute("path", inpath),
                            new XAttribute("creation_date", c_date),
                            new XAttribute("in", clipStartFrame), new XAttribute("out", clipEndFrame), new XAttribute("comment", comment),
                            new XAttribute("in_tc", clip_in_tc), new XAttribute("out_tc", clip_out_tc)
                            );
                        xl_cliplist.Add(clip);
                    }
                    else
                    {
                        //in the multiclip case, ignore clips which are too short
                        //to see a frame so peripherals don't get confused
                        if (clip_out_tc - clip_in_tc < 2 / frameRate) // mantis-7681 result [# 3]
                        {
                            // Reached when out minus in is under two frame durations: at 25 fps
                            // the limit is 0.08, so in 10.00 and out 10.05 are dropped.
                            continue;
                        }

                        // With no end attribute, end_tc equals out_tc.
                        double end_tc = xmlClip.Attribute("end") == null ? clip_out_tc : (double)xmlClip.Attribute("end");

                        // Create a multiclip because multiple sources are in the clip.
                        XElement multi_clip = new XElement("multi_clip",
                                new XAttribute("id", id), new XAttribute("frame_rate", frameRate),
                                new XAttribute("start_tc", start_tc), new XAttribute("end_tc", end_tc), new XAttribute("in_tc", clip_in_tc), new XAttribute("out_tc", clip_out_tc),
                                new XAttribute("track", trackNumber));

                        // Retrieve all the tracks
                        IEnumerable<XElement> tracks = xmlClip.Elements("setting");
                        // The counter advances for every <setting>, even when no path resolves, so
                        // child IDs keep their position: the third setting of clip "7" is "7-3".
                        int track = 1;
                        foreach (XElement t in tracks)
                        {
                            // A null native path for this track skips the setting without adding a
                            // child.
                            string pName = m_show.ToNativePath(track, trackNumber);
                            if (pName != null)
                            {
                                // Clip for this <track>
                                string trackId = id + "-" + track.ToString();
                                string trackAlias = t.Attribute("alias").Value;
                                multi_clip.Add(new XElement("clip",
                                        new XAttribute("id", trackId), new XAttribute("path", pName),
                                        new XAttribute("in", clipStartFrame), new XAttribute("out", clipEndFrame), new XAttribute("comment", trackAlias)
                                        ));
                            }
                            track++;
                        }
                        // A multiclip is added only when at least one track produced a child clip.
                        if (multi_clip.HasElements) xl_cliplist.Add(multi_clip);
                    }
                }
                catch
                {
                }
            }
            return xl_cliplist;
        }


        private string TransformPath(string path)
        {
            // Paths starting with "http" are never mapped to a file and yield null.
            if (path.StartsWith("http")) return null;

            // remapTried is passed by reference; if it comes back true, the mapped path is
            // discarded and null is returned, so only paths for which the call reports false
            // survive.
            bool remapTried = true;
            string newPath = m_show.ToNativePath(path, ref remapTried);
            if (remapTried)
            {
                newPath = null;
            }
            return newPath;
        }
    }
}
