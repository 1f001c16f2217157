/*
 * Awake loads a newline-separated name pool and a comma-separated banned-word list into static
 * lists, skipping empty pieces. The player's own name is kept in PlayerPrefs. GetName builds
 * batches of names, mixing names drawn from the pool without repeats with generated
 * prefix-plus-number names. Both kinds avoid the player's own name and number. GetName and
 * CheckInSensitiveList read the static lists, so they only work after Awake has filled them.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameCreater:MonoBehaviour {
    public TextAsset nameText;
    public static List<string> nameList;
    public TextAsset sensitiveText;//敏感词库
    public static List<string> sensitiveList;
    private void Awake() {
        nameList = new List<string>();
        sensitiveList = new List<string>();
        var tempName = nameText.text.Split('\n');
        for(int i = 0;i < tempName.Length;i++) {
            if(!string.IsNullOrEmpty(tempName[i]))
                nameList.Add(tempName[i]);
        }
        var tempSe = sensitiveText.text.Split(',');
        for(int i = 0;i < tempSe.Length;i++) {
            if(!string.IsNullOrEmpty(tempSe[i]))
                sensitiveList.Add(tempSe[i]);
        }
    }
    public static string GetPlayerName() {
        // Falls back to the default literal when the key has never been set.
        var loca = PlayerPrefs.GetString("PlayerName","高手请改名");
        if(string.IsNullOrEmpty(loca)) {
            loca = "高手请改名";
            PlayerPrefs.SetString("PlayerName",loca);
        }

        return loca;
    }
    public static void SetPlayerName(string name) {
        PlayerPrefs.SetString("PlayerName",name);
    }
    //获取名字
    public static List<string> GetName(int count,int randomCount) {
        // Removes the player's name from the shared static pool itself, so it stays out of every
        // later call.
        nameList.Remove(GetPlayerName());
        List<string> temp = new List<string>();
        //随机的数量
        var nameCount = count - randomCount;
        // Indices are drawn from this list and removed as they are used, so no pool name repeats.
        // The first count - randomCount names come from here; for example, GetName(5, 2) takes
        // three pool names and then generates two. The pool must hold at least that many names.
        List<int> index = new List<int>();
        for(int i = 0;i < nameList.Count;i++) {
            index.Add(i);
        }
        for(int i = 0;i < nameCount;i++) {
            var tempIndex = Random.Range(0,index.Count);
            var realIndex = index[tempIndex];
            temp.Add(nameList[realIndex]);
            index.RemoveAt(tempIndex);
        }
        List<int> randomIndex = new List<int>();
        //避免随机玩家名字随机到自己
        int playerNumber;
        // playerNumber is the player's own number when their name is the prefix plus digits.
        // Otherwise it is 0, which the five-digit range never yields.
        int.TryParse(GetPlayerName().Replace("玩家",string.Empty),out playerNumber);
        for(int i = 0;i < count - nameCount;i++) {
            // Range(10000, 99999) yields 10000 to 99998. Redrawing until the value is unused keeps
            // the generated names distinct from each other and from playerNumber.
            var tempIndex = Random.Range(10000,99999);
            while(randomIndex.Contains(tempIndex)||playerNumber==tempIndex) {
                tempIndex = Random.Range(10000,99999);
            }

            randomIndex.Add(tempIndex);

            temp.Add("玩家" + tempIndex);
        }
        return temp;
    }
    //检测是不是敏感词汇
    public static bool CheckInSensitiveList(string name) {
        //去除空格
        name = name.Replace(" ",string.Empty);
        // Spaces are stripped first, so a word typed with spaces in it still matches. Any list
        // entry that occurs as a substring counts, and the first hit is logged and ends the
        // search.
        foreach(var data in sensitiveList) {
            if(name.Contains(data)&&!string.IsNullOrEmpty(data)) {
                Debug.Log(data);
                return true;
            }
        }
        return false;
    }
}
