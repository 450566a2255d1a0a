/*
 * Unlocks difficulty stages as kills accumulate, through a chain of nodes. Each node has a
 * condition and an unlock action that changes the static settings: enemy classes, aggression and
 * shotgun chance. endNodes is the frontier: nodes whose parent has activated but which have not.
 * AddKill counts a kill and rechecks the frontier. Activating a node moves the frontier to its
 * children and checks them at once, so stages can cascade in one call. Initialize builds the chain
 * and starting values; before it runs, endNodes is empty and kills unlock nothing.
 */
using System.Collections.Generic;
using UnityEngine;

// General purpose progression counter
public class Progression {
    // Order matters!
    public enum EnemyClass {
        NonHostile,
        Level1,
        Level2,
        Level3,
        Shield,
        Railgun,
        Rammer,
        Obitor
    }

    public static HashSet<EnemyClass> activeEnemyClasses = new HashSet<EnemyClass>();
    
    public enum Aggression {
        Passive, Aggressive
    }

    public static Aggression aggression;
    public static float chanceOfShotgun;

    /// <summary>
    /// root keeps the always-true condition, so it activates on the first Update.
    /// </summary>
    static Node root = new Node("root", null);
    static HashSet<Node> endNodes = new HashSet<Node>();

    public static int totalKills { get; private set; } = 0;

    public static void AddKill() {
        totalKills++;
        Update();
    }

    public static void Initialize() {
        GenerateNodes();
        Update();
    }

    static void Update() {
        // Copied because activation removes and adds entries in endNodes during the loop.
        var nodes = new HashSet<Node>(endNodes);
        foreach (var node in nodes) {
            node.Update();
        }
    }

    class Node {
        public readonly string name;
        public readonly Node parent;
        public LinkedList<Node> children = new LinkedList<Node>();
        public readonly System.Func<Node, bool> condition;
        System.Action onUnlock;
        bool activated;
        int killsAtActivation;

        /// <summary>
        /// Registers itself as a child of parent; a null condition becomes always-true and a null
        /// onUnlock a no-op.
        /// </summary>
        public Node(string name, Node parent, System.Func<Node, bool> condition, System.Action onUnlock) {
            this.name = name.ToLower();
            this.parent = parent;
            if (parent != null) {
                parent.children.AddLast(this);
            }
            this.condition = condition ?? (self => true);
            this.onUnlock = onUnlock ?? (() => {});
        }

        // Node with always true activation conditions
        public Node(string name, Node parent) : this(name, parent, null, null) {}

        /// <summary>
        /// Kills since the parent activated; it reads parent, so only the root's default condition
        /// must avoid it, and it does.
        /// </summary>
        public int deltaKills {
            get {
                return totalKills - parent.killsAtActivation;
            }
        }

        public void Update() {

            if (activated) { return; }
            if (condition(this)) {
                onUnlock();
                Activate();
            }
        }

        /// <summary>
        /// Records the kill count that children's deltaKills measure from, then replaces this node
        /// with its children in the frontier.
        /// </summary>
        void Activate() {
            if (activated) { return; }
            killsAtActivation = totalKills;
            activated = true;
            endNodes.Remove(this);
            foreach (var child in children) {
                endNodes.Add(child);
            }
            Debug.Log("'"+name+"' node activated");
            // Children whose conditions already hold activate in this same call; nh does so right
            // after root.
            foreach (var child in children) {
                child.Update();
            }
        }

        public void doNothing() { }
    }


    /// <summary>
    /// Traced from zero kills: root and nh activate on Initialize, p1 at 2 kills, p2 at 4, a2 at 6,
    /// a3 at 8, sg at 10, sh at 11 and rg at 13.
    /// </summary>
    static void GenerateNodes() {
        endNodes.Add(root);

        // Starting state: aggressive, no shotgun, only non-hostile enemies; p1 later switches to
        // Passive and a2 back to Aggressive.
        aggression = Aggression.Aggressive;
        chanceOfShotgun = 0;
        activeEnemyClasses.Add(EnemyClass.NonHostile);

        var nh = new Node(
            "nh", root);
        var p1 = new Node(
            "p1", nh, 
            self => self.deltaKills >= 2, 
            () => {
                aggression = Aggression.Passive;
                activeEnemyClasses.Add(EnemyClass.Level1);
            });
        var p2 = new Node(
            "p2", p1,
            self => self.deltaKills >= 2,
            () => { 
                activeEnemyClasses.Add(EnemyClass.Level2);
                activeEnemyClasses.Remove(EnemyClass.NonHostile);
            });
        var a2 = new Node(
            "a2", p2,
            self => self.deltaKills >= 2,
            () => aggression = Aggression.Aggressive);
        var a3 = new Node(
            "a3", a2,
            self => self.deltaKills >= 2,
            () => { 
                activeEnemyClasses.Add(EnemyClass.Level3);
                activeEnemyClasses.Remove(EnemyClass.Level1);
            });
        var sg = new Node(
            "sg", a3, 
            self => self.deltaKills >= 2,
            () => chanceOfShotgun = 1f);
        var sh = new Node(
            "sh", sg,
            self => self.deltaKills >= 1,
            () => {
                chanceOfShotgun = 0.15f;
                activeEnemyClasses.Add(EnemyClass.Shield);
            });
        var rg = new Node(
            "rg", sh,
            self => self.deltaKills >= 2,
            () => activeEnemyClasses.Add(EnemyClass.Railgun));
        rg.doNothing(); // doNothing makes it so the formatter doesnt break my syntax, because it will thing its multiple things instead of ending above
    }
}
