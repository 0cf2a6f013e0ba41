/*
 * A mutable node for BinaryTree. It holds a key, a replaceable value and left and right child
 * links, which callers rewire directly to insert and remove nodes.
 */
namespace JallaLin {
    public class Node<K, V> {
    
        private K key = default(K);
        private V value = default(V);
        private Node<K, V> left = null;
        private Node<K, V> right = null;
        
        /// <summary>
        /// The key is fixed at construction. The value and the child links have setters.
        /// </summary>
        public Node(K key, V value) {
            this.key = key;
            this.value = value;
        }
        
        public K GetKey() {
            return key;
        }
        
        public V GetValue() {
            return value;
        }
        
        public Node<K, V> GetLeftChild() {
            return left;
        }
        
        public Node<K, V> GetRightChild() {
            return right;
        }
        
        /// <summary>
        /// A null link means no child. BinaryTree checks these before descending.
        /// </summary>
        public bool HasLeftChild() {
            return left != null;
        }
        
        public bool HasRightChild() {
            return right != null;
        }
        
        public void SetValue(V value) {
            this.value = value;
        }
        
        public void SetLeftChild(Node<K, V> left) {
            this.left = left;
        }
        
        public void SetRightChild(Node<K, V> right) {
            this.right = right;
        }
        
    }

}
