/*
 * A growable array-backed list. Add writes at endIndex and doubles the backing array when it is
 * nearly full. Remove shifts later elements left, so items stay packed from index 0. size and
 * endIndex move together: Add raises both and Remove lowers both. ToString and ToArray read only
 * the first size slots.
 */
using System;

namespace JallaLin {

    public class ArrayList<E> {
    
        /// <summary>
        /// Starts at capacity 10 from the constructor. Slots at or beyond size may still hold
        /// removed or default values.
        /// </summary>
        private E[] elements = null;
        private int endIndex = 0;
        private int size = 0;
        
        public ArrayList() {
            elements = new E[10];
        }
        
        /// <summary>
        /// Returns true once endIndex reaches Length - 1. With capacity 10, the tenth Add (endIndex
        /// 9) first doubles the array to 20.
        /// </summary>
        private bool isFull() {
            return endIndex >= (elements.Length - 1);
        }
        
        private void doubleSize() {
            E[] temp = new E[elements.Length * 2];
            for (int i = 0; i < elements.Length; i++) {
                temp[i] = elements[i];
            }
            elements = temp;
        }
        
        public E Get(int index) {
            if (index > elements.Length)
                throw new Exception("index out of bounds: " + index);
            return elements[index];
        }
        
        public void Add(E item) {
            if (isFull()) {
                doubleSize();
            }
            elements[endIndex] = item;
            size++;
            endIndex++;
        }
        
        public void Update(int index, E item) {
            elements[index] = item;
        }
        
        public void Remove(int index) {
            // Shifts each element after index one place left, overwriting the removed one. The
            // last old slot keeps its value but now lies outside size.
            for (int i = (index + 1); i < size; i++) {
                elements[i - 1] = elements[i];
            }
            size--;
            endIndex--;
        }
        
        /// <summary>
        /// Removes only the first element that equals item. When none matches, it writes a message
        /// to the console and leaves the list unchanged.
        /// </summary>
        public void Remove(E item) {
            for (int i = 0; i < size; i++) {
                if (elements[i].Equals(item)) {
                    Remove(i);
                    return;
                }
            }
            Console.WriteLine(item + " not found");
        }
        
        public int Size() {
            return size;
        }
        
        public override string ToString() {
            string str = "";
            for (int i = 0; i < size; i++) {
                str += elements[i] + " ";
            }
            return str;
        }
        
        /// <summary>
        /// Copies through Get, so the result has exactly Size() elements in insertion order.
        /// </summary>
        public E[] ToArray() {
            E[] array = new E[Size()];
            for (int i = 0; i < Size(); i++)
                array[i] = Get(i);
            return array;
        }

    }

}
