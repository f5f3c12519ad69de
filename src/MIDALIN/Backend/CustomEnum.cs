/*
 * Holds an id, a label and a mapping from integer keys to strings, with one selected key that is
 * checked against the mapping and announced through ValueChanged. Lookups work both ways, by key
 * and by text. Equality compares id, label and mapping but not the selection; SameAs compares the
 * selection as well.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace MIDALIN.Backend {
    public class CustomEnum {
        public class CustomEnumException : Exception {
            public CustomEnumException(string msg) : base(msg) { }

            public CustomEnumException() {

            }


        }

        public CustomEnum(int id, string value, Dictionary<int, string> enumeration) {
            // An empty mapping is refused, so a selection always exists.
            if (enumeration.Count < 1) throw new CustomEnumException("Empty enumeration" + value);

            Id = id;
            Label = value;
            Enumeration = enumeration;
            // Starts on the first key in the dictionary's enumeration order.
            _selectedValue = enumeration.Keys.ToArray()[0];
        }

        private Dictionary<int, string> Enumeration;
        public int Id { get; private set; }
        public string Label { get; private set; }
        private int _selectedValue;
        public int SelectedValue {
            get { return _selectedValue; }
            set {
                if (!Enumeration.ContainsKey(value)) throw new CustomEnumException("Key does not exist");
                // Handlers receive the old key, then the new one, and run before the assignment,
                // so reading SelectedValue inside a handler still gives the old key.
                if (ValueChanged != null) ValueChanged(_selectedValue, value);
                _selectedValue = value;
            }
        }

        public int Count {
            get { return Enumeration.Count; }
        }

        public delegate void PropertyChanged(object pre, object current);
        public event PropertyChanged ValueChanged;

        public string SelectedLabel {
            get {
                return this[_selectedValue];
            }
        }

        public string this[int i] {
            get {
                if (!Enumeration.ContainsKey(i)) throw new CustomEnumException("Key does not exist");
                return Enumeration[i];
            }
        }

        public int this[string s] {
            get {
                var index = IndexOf(s);
                if (index == -1) throw new CustomEnumException("Value not found");
                return index;
            }
        }

        public int IndexOf(string value) {
            if (!Enumeration.ContainsValue(value)) return -1;
            // Returns the key of the first entry whose text matches, so when texts are duplicated
            // the later keys are never found.
            return Enumeration.First(w => w.Value.Equals(value)).Key;
        }

        public string[] ToArray() {
            string[] array = new string[Count];

            foreach (var item in Enumeration) {
                // Keys are used as array positions, so they are expected to run from 0 to Count-1;
                // {0:"a",1:"b"} gives ["a","b"].
                array[item.Key] = item.Value;
            }

            return array;
        }

        public override string ToString() {
            return SelectedLabel;
        }

        public string PrintStruct(bool showSelected = false) {
            string print = "{" + Label + " (" + Id + ")}" + Environment.NewLine;
            foreach (var item in Enumeration) {
                if (showSelected && item.Key == SelectedValue) print += "[*] ";
                print += item.Key + ": " + item.Value + Environment.NewLine;
            }
            return print;
        }

        public override bool Equals(object o) {
            CustomEnum e = o as CustomEnum;
            if (e == null)
                return false;

            // Same count plus no pair of e missing from this means both hold the same pairs.
            if (e.Enumeration.Count == Enumeration.Count &&
                !e.Enumeration.Except(Enumeration).Any() &&
                e.Id == Id && e.Label.Equals(Label)) {
                return true;
            }
            return false;
        }

        public bool SameAs(CustomEnum e) {
            if (!e.Equals(this))
                return false;
            if (e.SelectedValue == SelectedValue)
                return true;
            return false;
        }

        public CustomEnum Clone(bool withValue = false) {
            // The clone shares this instance's dictionary object; with withValue it also copies
            // the selection through the checked setter.
            if (!withValue) return new CustomEnum(Id, Label, Enumeration);
            else return new CustomEnum(Id, Label, Enumeration) { SelectedValue = SelectedValue };
        }

        public override int GetHashCode() {
            // Uses only Id, which Equals also requires to match, so equal enums hash alike.
            return Id;
        }
    }
}
