/*
 * Holds either a resource path or an already-loaded parameters object. Load fetches the object
 * when a path was given, then reports whether parameters are available.
 */
using UnityEngine;

public sealed class BattleEffectParameterProvider {
    string parameterPath;
    BattleEffectParameters effectParameters;

    public BattleEffectParameterProvider(string parameterPath) {
        this.parameterPath = parameterPath;
    }

    public BattleEffectParameterProvider(BattleEffectParameters effectParameters) {
        this.effectParameters = effectParameters;
    }

    public string ParameterPath { get { return this.parameterPath; } }

    public BattleEffectParameters EffectParameters { get { return this.effectParameters; } }

    public bool Load() {
        if (!string.IsNullOrEmpty(this.parameterPath)) {
            // A resource of another type casts to null, so Load returns false.
            this.effectParameters = ResourceLoader.OneSceneInMemoryLoad(this.parameterPath) as BattleEffectParameters;
        }
        return (null != this.effectParameters);
    }
}
