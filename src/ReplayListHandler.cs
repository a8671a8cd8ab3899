/*
 * Builds the replay list at Start, creating one ReplayItem row under the grid for each stored
 * summary.
 */
using UnityEngine;
using System.Collections.Generic;
using game;

public class ReplayListHandler : MonoBehaviour {
    public UIGrid _grid;
    public ReplayItem _replayItemPrefab;

    // Use this for initialization
    void Start () {
        InitReplayList();
    }

    public void InitReplayList() {
        // Without an assigned grid, no rows are built.
        if (_grid == null) {
            return;
        }

        List<ReplaySummary> replaySummaryList = ReplayManager.GetReplaySummaryList();
        int i = 0;
        foreach (ReplaySummary replaySummary in replaySummaryList) {
            Debug.Log("["+i+"] Play Replay Battle ID : " + replaySummary.replayNo);
            GameObject newReplayItemObject = (GameObject)GameObject.Instantiate(_replayItemPrefab.gameObject, new Vector3(0, 0, 1), Quaternion.identity);
            newReplayItemObject.transform.parent = _grid.transform;
            // Rows are stacked 100 units apart downward, with row i at y = -100 × i, e.g. the
            // third row at -200.
            newReplayItemObject.transform.localPosition = new Vector3(0, -100 * i, 0);
            // Setting transform.parent keeps world scale, so the local scale is reset to one after
            // reparenting.
            newReplayItemObject.transform.localScale = Vector3.one;
            ReplayItem newReplayItem = newReplayItemObject.GetComponent<ReplayItem>();

            newReplayItem.SetReplaySummary(replaySummary, i);
            i++;
        }

        // Once every row exists, the grid is asked to lay out its children.
        _grid.Reposition();
    }
}
