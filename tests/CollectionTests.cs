/*
 * Checks the JallaLin collections, which the using directives bring in in place of the System
 * ones: linked list, queue, stack, array list and binary tree. Tree inserts keys in the given
 * order, so the first key becomes the root. The tree test removes keys in each shape a node can
 * have, then checks that the removed key is gone and every other key still maps to its value.
 */
using System.Linq;
using JallaLin;
using Xunit;

namespace Tests
{
    public class CollectionTests
    {
        [Fact]
        public void LinkedListQueueStack()
        {
            LinkedList<int> list = new LinkedList<int>();
            list.Add(2);
            list.AddToTail(3);
            list.AddToHead(1);
            list.Add(4);
            list.Add(5);
            // Add appends at the tail, giving 1 2 3 4 5, and ToString leaves a trailing space.
            Assert.Equal("1 2 3 4 5 ", list.ToString());
            Assert.Equal(3, list.Get(2));
            // Remove takes an index, so removing index 2 drops 3. On 1 2 4 5, Remove(3) drops 5
            // (the value 3 is absent) and Remove(0) drops 1, leaving 2 4.
            list.Remove(2);
            Assert.Equal(new[] { 1, 2, 4, 5 }, list.ToArray());
            list.Remove(3);
            list.Remove(0);
            Assert.Equal(new[] { 2, 4 }, list.ToArray());
            // The list is now 2 4 6: the head gives 2 and the tail gives 6.
            list.Add(6);
            Assert.Equal(2, list.RemoveFromHead());
            Assert.Equal(6, list.RemoveFromTail());
            Assert.Equal(new[] { 4 }, list.ToArray());
            Assert.Equal(1, list.Size());

            Queue<string> queue = new Queue<string>();
            Stack<string> stack = new Stack<string>();
            foreach (string s in new[] { "a", "b", "c" })
            {
                queue.enqueue(s);
                stack.push(s);
            }
            // Queue is first in, first out; Stack is last in, first out.
            Assert.Equal("ab", queue.dequeue() + queue.dequeue());
            Assert.Equal("cb", stack.pop() + stack.pop());
        }

        [Fact]
        public void ArrayListGrowsAndRemoves()
        {
            ArrayList<string> list = new ArrayList<string>();
            for (int i = 0; i < 25; i++)
                list.Add("i" + i);
            Assert.Equal(25, list.Size());
            Assert.Equal(Enumerable.Range(0, 25).Select(i => "i" + i), list.ToArray());
            // Remove(0) drops "i0" by index, Remove("i12") drops by value, and an absent value
            // changes nothing, so 25 - 2 = 23. Index 0 then holds "i1", which Update replaces, and
            // the last index, 22, holds "i24".
            list.Remove(0);
            list.Remove("i12");
            list.Remove("none");
            list.Update(0, "first");
            Assert.Equal(23, list.Size());
            Assert.Equal(new[] { "first", "i2", "i3" }, list.ToArray().Take(3));
            Assert.DoesNotContain("i12", list.ToArray());
            Assert.Equal("i24", list.Get(22));
        }

        static BinaryTree<int, string> Tree(params int[] keys)
        {
            BinaryTree<int, string> tree = new BinaryTree<int, string>();
            foreach (int key in keys)
                tree.Put(key, "v" + key);
            return tree;
        }

        static void AssertHolds(BinaryTree<int, string> tree, int removed, params int[] keys)
        {
            Assert.False(tree.Exists(removed));
            Assert.Null(tree.Get(removed));
            foreach (int key in keys)
                Assert.Equal("v" + key, tree.Get(key));
        }

        [Fact]
        public void BinaryTreePutGetRemove()
        {
            BinaryTree<int, string> tree = Tree(50, 30, 70);
            // Putting an existing key replaces its value.
            tree.Put(30, "new");
            Assert.Equal("new", tree.Get(30));
            Assert.True(tree.Exists(70));
            Assert.False(tree.Exists(60));
            Assert.Equal(50, tree.GetRoot().GetKey());

            // a leaf, a node with only a left child, a node with only a right child
            tree = Tree(50, 30, 20, 70, 80, 60);
            // In this tree 60 is the left leaf of 70. Then 30 has only its left child 20, and 70
            // has only its right child 80.
            tree.Remove(60);
            AssertHolds(tree, 60, 50, 30, 20, 70, 80);
            tree.Remove(30);
            AssertHolds(tree, 30, 50, 20, 70, 80);
            tree.Remove(70);
            AssertHolds(tree, 70, 50, 20, 80);

            // two children: the right child has no left subtree; the left child has no right subtree
            tree = Tree(50, 30, 70, 80);
            // The right child of 50 is 70, which has no left subtree, so 70 is expected to become
            // the root.
            tree.Remove(50);
            AssertHolds(tree, 50, 30, 70, 80);
            Assert.Equal(70, tree.GetRoot().GetKey());
            tree = Tree(50, 30, 70, 60, 20);
            tree.Remove(50);
            AssertHolds(tree, 50, 30, 70, 60, 20);

            // two children otherwise: the smallest key of the right subtree takes the node's place
            tree = Tree(50, 30, 40, 70, 60, 65);
            // In 50, 30, 40, 70, 60, 65 the smallest key right of 50 is 60. Its right child 65
            // must stay under 70.
            tree.Remove(50);
            AssertHolds(tree, 50, 30, 40, 70, 60, 65);
            Assert.Equal(60, tree.GetRoot().GetKey());
            // Here 50 is the right child of 10, so the replacing node must be linked under 10 and
            // does not become the root.
            tree = Tree(10, 50, 30, 40, 70, 60, 65);
            tree.Remove(50);
            AssertHolds(tree, 50, 10, 30, 40, 70, 60, 65);

            tree = Tree(5);
            // Removing the only node leaves no root.
            tree.Remove(5);
            Assert.Null(tree.GetRoot());
        }
    }
}
