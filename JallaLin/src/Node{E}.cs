/*
 * A generic node holding one element, whose data and left and right links can all be replaced.
 * Unlike Node<K,V> it has no key and no child-presence checks, so callers test the links for null
 * themselves.
 */
namespace JallaLin {
    public class Node<E> {
    
        private E element = default(E);
        private Node<E> left = null;
        private Node<E> right = null;
        
        public Node(E element) {
            this.element = element;
        }
        
        public E GetData() {
            return element;
        }
        
        public void SetData(E element) {
            this.element = element;
        }
        
        public Node<E> GetLeft() {
            return left;
        }

        public Node<E> GetRight() {
            return right;
        }

        public void SetLeft(Node<E> left) {
            this.left = left;
        }

        public void SetRight(Node<E> right) {
            this.right = right;
        }
    
    }

}
