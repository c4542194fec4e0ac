/*
 * Exercises CWDictionary from its constructor and logs what its indexer returns. It builds one
 * instance from a filled Dictionary and overwrites a key, then checks whether reading an absent
 * key gives null. It also mixes indexer writes, Add and Remove on an int-keyed instance, then
 * reads absent keys from instances whose values are lists, ints, strings and nested dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Utilities;

public class Test_CWDictionary
{
    public Test_CWDictionary()
    {
        string testValue = null;

        testValue = null;

        var temp = new Dictionary<string, string>();
        temp["key"] = "testvalue";
        temp["key2"] = "testvalue2";
        CWDictionary<string, string> cwTestDic = new CWDictionary<string, string>(temp);
        cwTestDic["key"] = "abc";
        Debug.Log("CWDictionary | cwTestDic[\"key\"]: " + cwTestDic["key"]);
        Debug.Log("CWDictionary | cwTestDic[\"key2\"]: " + cwTestDic["key2"]);

        // This message appears only when the indexer returns null for a key that was never set.
        if (cwTestDic["xfactor"] == null)
        {
            Debug.Log("CWDictionary | cwTestDic[\"xfactor\"] is null!");
        }

        CWDictionary<int, string> cwTestDic2 = new CWDictionary<int, string>();
        cwTestDic2[0] = "000";
        cwTestDic2.Add(1, "111");
        cwTestDic2.Add(2, "222");
        // These calls remove an existing key, remove the absent key 3, and Add a value under key
        // 2, which is already present. The logs below show which values CWDictionary keeps.
        cwTestDic2.Remove(1);
        cwTestDic2.Remove(3);
        cwTestDic2.Add(2, "add-222");
        Debug.Log("CWDictionary | cwTestDic2[0]: " + cwTestDic2[0]);
        Debug.Log("CWDictionary | cwTestDic2[1]: " + cwTestDic2[1]);
        Debug.Log("CWDictionary | cwTestDic2[2]: " + cwTestDic2[2]);

        // Each of these reads a key that was never set, using a different value type.
        CWDictionary<int, List<int>> cwTestDic3 = new CWDictionary<int, List<int>>();
        List<int> list = cwTestDic3[0];
  
        CWDictionary<int, int> cwTestDic4 = new CWDictionary<int, int>();
        int t = System.Convert.ToInt32(cwTestDic4[0]);

        CWDictionary<int, string> cwTestDic5 = new CWDictionary<int, string>();
        string s = cwTestDic5[0];

        CWDictionary<int, Dictionary<int, int>> cwTestDic6 = new CWDictionary<int, Dictionary<int, int>>();
        Dictionary<int, int> c = cwTestDic6[0];
    }
}
