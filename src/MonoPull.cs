using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MonoPull : MonoBehaviour
{
    public static MonoPull Instance;

    private Dictionary<string, List<PullNode>> hash;

    private Dictionary<string, GameObject> aux;

    class PullNode
    {
        public GameObject obj;
        public bool active = false;
    }

    public void Init()
    {
        Instance = this;
        hash = new Dictionary<string, List<PullNode>>();
        aux = new Dictionary<string, GameObject>();

        foreach (Transform i in transform)
        {
            hash.Add(i.name, new List<PullNode>());
            aux.Add(i.name, i.GetChild(0).gameObject);
            for (int j = 1; j < i.childCount; j++)
            {
                hash[i.name].Add(new PullNode { obj = i.GetChild(j).gameObject });
            }
        }
    }

    public GameObject Pop(string key)
    {
        PullNode node = hash[key].Find(x => x.active == false);
        if (node == null)
        {
            node = Extend(key);
        }
        node.active = true;

        node.obj.SetActive(true);
        return node.obj;

    }

    public void Return(GameObject obj, string key)
    {
        PullNode node = hash[key].Find(x => x.obj == obj);
        node.active = false;
        node.obj.SetActive(false);
    }

    public void Return(GameObject obj)
    {
        string key = hash.First(x => x.Value.Find(y => y.obj == obj) != null).Key;
        Return(obj, key);
    }

    private PullNode Extend(string key)
    {
        GameObject obj = Instantiate(aux[key]);
        obj.transform.SetParent(aux[key].transform.parent);

        PullNode node = new PullNode { obj = obj };
        hash[key].Add(node);

        return node;
    }
}
