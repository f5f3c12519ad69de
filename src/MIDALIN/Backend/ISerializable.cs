/*
 * Declares a pair of methods: one turns the implementer into a String, the other loads its state
 * back from a String.
 */
using MIDALIN.Backend;
using UnityEngine;
using MIDALIN.Gameplay;
using MIDALIN.Entity;
using Fungus;
using System;
using MIDALIN.Condition;
using MIDALIN.Extension;
using MIDALIN.Connection;

namespace MIDALIN.Backend
{
    public interface ISerializable
    {
        String Serialize();

        void Deserialize(String obj);
    }
}
