/*
 * Holds track data in a single instance created when the class loads and fills trackDic from the
 * Resources text asset XML/Tracks. ReadTracksXML loads once and returns early on later calls. Each
 * child of TrackList becomes a Track keyed by its id attribute, with Name, Level and Desc read
 * from child tags.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class TrackManager {
    /// <summary>
    /// Keys are the id attributes from the XML, and values are the parsed tracks.
    /// </summary>
    public Dictionary<int, Track> trackDic = new Dictionary<int, Track>();

    //單例模式 實作
    private static TrackManager instance = new TrackManager();

    public static TrackManager GetInstance() {
        return instance;
    }


    public void ReadTracksXML()
    {
        //防止重複讀取
        if(trackDic.Count > 0) return;

        //建立XmlDocument
        XmlDocument xmldoc = new XmlDocument();
        //把路徑的XML裝進xmldoc
        xmldoc.LoadXml(Resources.Load("XML/Tracks").ToString());

        //TrackList 裡的 Track 裝入 XmlNodeList
        XmlNodeList tList = xmldoc.SelectSingleNode("TrackList").ChildNodes;

        //跑 XmlNodeList 裡全部的 Node
        foreach (XmlElement trackNode in tList)
        {
            //Track 創出來一條賽道的所有屬性
            Track t = new Track();

            //跑 Node(Track) 裡全部的子結點
            foreach (XmlElement fieldNode in trackNode)
            {
                //依照 tagName 來搜尋各屬性
                switch (fieldNode.Name)
                {
                case "Name":
                    t.name = fieldNode.InnerText;
                    break;
                case "Level":
                    // int.Parse throws on a Level that is not a whole number, which stops the load
                    // partway through.
                    t.level = int.Parse(fieldNode.InnerText);
                    break;
                case "Desc":
                    t.desc = fieldNode.InnerText;
                    break;
                }
            }

            //存入Track
            t.id = int.Parse(trackNode.GetAttribute("id"));
            // Add throws on a repeated id, so ids must be unique; tracks added before the repeat
            // stay in the dictionary.
            trackDic.Add(t.id,t);
        }
    }
}
