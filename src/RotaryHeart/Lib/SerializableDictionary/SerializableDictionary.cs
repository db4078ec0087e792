/*
 * Support types for a serializable dictionary: a field attribute carrying an id string, a
 * ScriptableObject holding serialized GameObject, Material and AudioClip references, an empty
 * serializable list type, and an abstract base exposing one of each.
 */
using System;
using UnityEngine;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [AttributeUsage(AttributeTargets.Field)]
    public class IDAttribute : System.Attribute
    {
        /// <summary>
        /// Set once by the constructor and exposed read-only through Id.
        /// </summary>
        private string _id;

        public IDAttribute(string id)
        {
            _id = id;
        }

        /// <summary>
        /// Returns the id of the element
        /// </summary>
        public string Id { get { return _id; } }
    }

    public class RequiredReferences : ScriptableObject
    {
        [SerializeField]
        GameObject _gameObject;
        [SerializeField]
        Material _material;
        [SerializeField]
        AudioClip _audioClip;
    }

    [Serializable]
    public class ReorderableList
    {
        public ReorderableList() { }
    }

    public abstract class DrawableDictionary
    {
        public ReorderableList reorderableList;
        public RequiredReferences reqReferences;
    }
}
