/*
 * Exposes a read-only Store flag and a Guid UUID for each implementing object.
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
    public interface IStorable
    {
        bool Store { get; }
        Guid UUID { get; }
    }
}
