/*
 * Pools GameObjects by name under this object. Init treats each child as one pool: its first child
 * is the template, and its other children are objects ready to hand out. Pop returns a free object
 * and clones the template when none is free; Return marks an object free and deactivates it. Init
 * must run before any other call, because Pop, Return and the static Instance all depend on it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MonoPull : MonoBehaviour
{
    public static MonoPull Instance;

    /// <summary>
    /// Maps a pool name to its nodes; the template itself is never in the list, so it is never
    /// handed out.
    /// </summary>
    private Dictionary<string, List<PullNode>> pools;

    private Dictionary<string, GameObject> templates;

    class PullNode
    {
        public GameObject obj;
        /// <summary>
        /// Tracks whether an object is handed out; this is separate from the GameObject's own
        /// active state.
        /// </summary>
        public bool active = false;
    }

    public void Init()
    {
        Instance = this;
        pools = new Dictionary<string, List<PullNode>>();
        templates = new Dictionary<string, GameObject>();

        foreach (Transform pool in transform)
        {
            // Two pools with the same name make Add throw, and a pool with no children makes
            // GetChild(0) throw.
            pools.Add(pool.name, new List<PullNode>());
            templates.Add(pool.name, pool.GetChild(0).gameObject);
            for (int j = 1; j < pool.childCount; j++)
            {
                // Objects already placed in a pool start as free but are not deactivated here.
                pools[pool.name].Add(new PullNode { obj = pool.GetChild(j).gameObject });
            }
        }
    }

    public GameObject Pop(string key)
    {
        // Takes the first free node in list order; an unknown key throws KeyNotFoundException.
        PullNode node = pools[key].Find(x => x.active == false);
        if (node == null)
        {
            node = Extend(key);
        }
        node.active = true;

        node.obj.SetActive(true);
        return node.obj;

    }

    /// <summary>
    /// If the object is not in that pool, Find returns null and the next line throws.
    /// </summary>
    public void Return(GameObject obj, string key)
    {
        PullNode node = pools[key].Find(x => x.obj == obj);
        node.active = false;
        node.obj.SetActive(false);
    }

    public void Return(GameObject obj)
    {
        // Looks for the pool that holds the object; First throws if no pool holds it.
        string key = pools.First(x => x.Value.Find(y => y.obj == obj) != null).Key;
        Return(obj, key);
    }

    private PullNode Extend(string key)
    {
        // The clone is placed under the pool's object, beside the template, so all copies stay
        // grouped under their pool.
        GameObject obj = Instantiate(templates[key]);
        obj.transform.SetParent(templates[key].transform.parent);

        PullNode node = new PullNode { obj = obj };
        pools[key].Add(node);

        return node;
    }
}
