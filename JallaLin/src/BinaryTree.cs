/*
 * An unbalanced binary search tree map. Keys smaller by CompareTo go left and others go right,
 * while an Equals match replaces the value in place. Get walks one path down from the root, while
 * Exists visits nodes in order until it finds a match. Remove searches both subtrees for the node.
 * It then relinks the parent or the root field, choosing a case by which children the node and its
 * neighbours have. Nodes are Node<K,V> objects whose links Remove rewrites directly.
 */
using System;

namespace JallaLin {

    public class BinaryTree<K, V> where K : IComparable<K> {
    
        private Node<K, V> root = null;
        private int size = 0;
        
        public Node<K, V> GetRoot() {
            return root;
        }
        
        public V Get(K key) {
            return search(root, key);
        }
        
        /// <summary>
        /// On an Equals match it returns the value, a smaller key descends left and anything else
        /// descends right. Falling off a leaf returns default(V), so a missing key cannot be told
        /// apart from a stored default such as 0 or null.
        /// </summary>
        private V search(Node<K, V> node, K key) {
            if (node == null)
                return default(V);
            K node_key = node.GetKey();
            if (key.Equals(node_key))
                return node.GetValue();
            else if (key.CompareTo(node_key) < 0)
                return search(node.GetLeftChild(), key);
            return search(node.GetRightChild(), key);
        }
        
        /// <summary>
        /// The first key becomes the root and later keys go through add, which never rebalances.
        /// Keys put in sorted order therefore form a chain as deep as the number of keys.
        /// </summary>
        public void Put(K key, V value) {
            if (root == null)
                root = new Node<K, V>(key, value);
            else
                add(root, key, value);
        }
        
        /// <summary>
        /// Descends like search. An equal key overwrites the value without adding a node; otherwise
        /// the new node hangs on the first missing child along the path. Example: putting 5, 3, 8
        /// and then 4 places 4 as the right child of 3.
        /// </summary>
        private void add(Node<K, V> node, K key, V value) {
            if (key.Equals(node.GetKey()))
                node.SetValue(value);
            else if (key.CompareTo(node.GetKey()) < 0) {
                if (!node.HasLeftChild()) {
                    node.SetLeftChild(new Node<K, V>(key, value));
                    size++;
                } else {
                    add(node.GetLeftChild(), key, value);
                }
            } else {
                if (!node.HasRightChild()) {
                    node.SetRightChild(new Node<K, V>(key, value));
                    size++;
                } else {
                    add(node.GetRightChild(), key, value);
                }
            }
        }
        
        public bool Exists(K key) {
            if (root == null)
                return false;
            return exists(root, key);
        }

        /// <summary>
        /// An in-order walk that stops at the first Equals match. It ignores key order, so it may
        /// visit every node. Exists guarantees node is not null.
        /// </summary>
        private bool exists(Node<K, V> node, K key) {
            if (node.HasLeftChild()) {
                if (exists(node.GetLeftChild(), key))
                    return true;
            }
            if (node.GetKey().Equals(key))
                return true;
            if (node.HasRightChild()) {
                if (exists(node.GetRightChild(), key))
                    return true;
            }
            return false;
        }

        public void Remove(K key) {
            if (root == null)
                return;
            remove(root, null, key);
        }
        
        private void remove(Node<K, V> node, Node<K, V> parent, K key) {
            // Match case: the node is replaced in its parent's slot, or in root when parent is
            // null. The replacement is a child or a neighbour chosen by the node's shape.
            if (node.GetKey().Equals(key)) {
            
                bool parent_null = parent == null;
                bool left_child = false;
                
                // Works out which parent slot holds node by comparing the parent's left child key
                // with node's key.
                if (!parent_null)
                    left_child = parent.HasLeftChild() && parent.GetLeftChild().GetKey().Equals(node.GetKey());
                
                // A leaf is simply cut off from its parent.
                if (!node.HasLeftChild() && !node.HasRightChild()) {
                    if (parent_null)
                        root = null;
                    else if (left_child)
                        parent.SetLeftChild(null);
                    else
                        parent.SetRightChild(null);
                }
                
                else if (node.HasLeftChild() && !node.HasRightChild()) {
                    // With only one child, that child's whole subtree moves up into node's slot.
                    // This branch handles a lone left child and the next branch a lone right
                    // child.
                    if (parent_null)
                        root = node.GetLeftChild();
                    else if (left_child)
                        parent.SetLeftChild(node.GetLeftChild());
                    else
                        parent.SetRightChild(node.GetLeftChild());
                }
                
                else if (node.HasRightChild() && !node.HasLeftChild()) {
                    if (parent_null)
                        root = node.GetRightChild();
                    else if (left_child)
                        parent.SetLeftChild(node.GetRightChild());
                    else
                        parent.SetRightChild(node.GetRightChild());
                }
                
                else if (node.HasLeftChild() && node.HasRightChild()) {
                    // When the right child has no left child, it is node's in-order successor. It
                    // takes node's slot and adopts node's left subtree.
                    if (!node.GetRightChild().HasLeftChild()) {
                        if (parent_null)
                            root = node.GetRightChild();
                        else if (left_child)
                            parent.SetLeftChild(node.GetRightChild());
                        else
                            parent.SetRightChild(node.GetRightChild());
                        node.GetRightChild().SetLeftChild(node.GetLeftChild());
                    } else if (!node.GetLeftChild().HasRightChild()) {
                        // Otherwise, if the left child has no right child, it is the in-order
                        // predecessor. It moves up and adopts node's right subtree.
                        if (parent_null)
                            root = node.GetLeftChild();
                        else if (left_child)
                            parent.SetLeftChild(node.GetLeftChild());
                        else
                            parent.SetRightChild(node.GetLeftChild());
                        node.GetLeftChild().SetRightChild(node.GetRightChild());
                    } else {
                        // General case: the successor is the leftmost node of the right subtree,
                        // found through its parent so it can be unlinked. Example: with right
                        // child 8 whose left chain is 7 then 6, leftMostParent(8) returns 7 and 6
                        // replaces the removed node.
                        Node<K, V> parent_node = leftMostParent(node.GetRightChild());
                        Node<K, V> new_root = parent_node.GetLeftChild();
                        if (parent_null)
                            root = new_root;
                        else if (left_child)
                            parent.SetLeftChild(new_root);
                        else
                            parent.SetRightChild(new_root);
                        // Unlinks the successor from its old place; its old parent takes the
                        // successor's right subtree in its place.
                        parent_node.SetLeftChild(new_root.GetRightChild());
                        // Runs after the unlink, so the successor's old right subtree has already
                        // moved to parent_node before it takes over both of node's subtrees.
                        new_root.SetLeftChild(node.GetLeftChild());
                        new_root.SetRightChild(node.GetRightChild());
                    }
                }
            
            } else {
                // No match here, so both subtrees are searched, with node passed as the parent for
                // relinking.
                if (node.HasLeftChild())
                    remove(node.GetLeftChild(), node, key);
                if (node.HasRightChild())
                    remove(node.GetRightChild(), node, key);
            }
        }
        
        /// <summary>
        /// Returns the parent of the leftmost node under node. Callers must pass a node that has a
        /// left child, otherwise it throws.
        /// </summary>
        private Node<K, V> leftMostParent(Node<K, V> node) {
            if (!node.HasLeftChild())
                throw new Exception("expected node to have left child");
            if (node.GetLeftChild().HasLeftChild())
                return leftMostParent(node.GetLeftChild());
            return node;
        }
        
    }

}
