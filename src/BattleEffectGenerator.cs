/*
 * Turns effect parameter assets into running effects. Both GenerateEffect overloads first get a
 * parameters object, either loaded by name or copied from an asset. They then step Generate by
 * hand, yielding once per step, so the caller's coroutine lasts as long as the effect setup.
 * Generate creates one BattleEffectDriver per top-level node whose timing fits, then advances all
 * driver coroutines together until they have all finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class BattleEffectGenerator {
    public static IEnumerator GenerateEffect(string parametersObjectName, GameObject creatorObject) {
        // The name is resolved under ScriptableObject/Effects/; if the load fails, the coroutine
        // ends without creating any effect.
        BattleEffectParameterProvider parameterProvider = new BattleEffectParameterProvider("ScriptableObject/Effects/" + parametersObjectName);
        if (parameterProvider == null) {
            yield break;
        }

        if (parameterProvider.Load() == false) {
            yield break;
        }

        IEnumerator generateEnumerator =  Generate(parameterProvider.EffectParameters.BattleEffectElementNodeList
                                                    , creatorObject.transform
                                                    , creatorObject.transform
                                                    , parameterProvider.EffectParameters
                                                    , BattleEffectGenerateTimming.Immediately
                                                    , BattleEffectTakeoverData.Default);
        while (generateEnumerator.MoveNext()) {
            yield return null;
        }
    }

    public static IEnumerator GenerateEffect(BattleEffectParameters sourceParameters, GameObject creatorObject) {
        // The effect runs on an instantiated copy rather than on the passed asset itself.
        BattleEffectParameters parameters = Object.Instantiate(sourceParameters);
        if (parameters == null) {
            yield break;
        }

        IEnumerator generateEnumerator = Generate(parameters.BattleEffectElementNodeList
                                                    , creatorObject.transform
                                                    , creatorObject.transform
                                                    , parameters
                                                    , BattleEffectGenerateTimming.Immediately
                                                    , BattleEffectTakeoverData.Default);
        while (generateEnumerator.MoveNext()) {
            yield return null;
        }
    }

    public static IEnumerator Generate(List<BattleEffectElementNode> nodeList, Transform creatorTransform, Transform rootCreatorTransform, BattleEffectParameters parameters, BattleEffectGenerateTimming generateTimming, BattleEffectTakeoverData takeoverData) {
        List<IEnumerator> bootCoroutineList = new List<IEnumerator>();

        int nodeListLength = nodeList.Count;
        for (int i = 0; i < nodeListLength; ++i) {
            // Immediately nodes are always built; other nodes only when GameUtilityS.SamplingBit
            // returns non-zero for their timing and generateTimming.
            if (nodeList[i].Current.GenerateTimming != BattleEffectGenerateTimming.Immediately) {
                if (GameUtilityS.SamplingBit((int)nodeList[i].Current.GenerateTimming, (int)generateTimming) == 0) {
                    continue;
                }
            }

            // The node's index in the list is passed along to the driver.
            BattleEffectDriver driver = BattleEffectDriver.CreateInstance(nodeList[i], creatorTransform, rootCreatorTransform, parameters, takeoverData, i);
            if (driver != null) {
                bootCoroutineList.Add(driver.EffectGenerateCoroutine());
            }
        }

        int bootCoroutineListLength = bootCoroutineList.Count;
        int completeCount = 0;
        // Each pass calls MoveNext on every driver coroutine, finished ones included, and counts
        // how many report completion; the loop ends only on a pass where all of them do. With no
        // drivers it ends at once without yielding.
        while (bootCoroutineListLength > completeCount) {
            completeCount = 0;
            for (int i = 0; i < bootCoroutineListLength; ++i) {
                if (!bootCoroutineList[i].MoveNext()) {
                    completeCount++;
                }
            }
            yield return null;
        }
    }
}
