/*
 * Pools Foot.Block instances under this transform. The pool starts with the Block components of
 * children present at Awake and also holds blocks handed back through Pool. GetNext removes and
 * returns a pooled block of the requested type, creating one from the first matching prefab when
 * none is pooled. Pool reparents a block here at local zero.
 */
using Snow.Core;
using System.Collections.Generic;
using UnityEngine;

public class BlocksPool : Snow.Core.Object
{
    [SerializeField]
    private Foot.Block [] _blockPrefabs;
    
    [SerializeField]
    private bool _prewarmPrefabs;

    private List<Foot.Block> _blocks;

    private void Awake()
    {
        _blocks = new List<Foot.Block>();

        for (var i = 0; i < transform.childCount; i++)
        {
            Foot.Block child = transform.GetChild(i).GetComponent<Foot.Block>();
            _blocks.Add(child);
        }
    }

    private void Start()
    {
        // Prewarming puts one instance of every prefab into the pool at start.
        if (_prewarmPrefabs)
        {
            foreach (var blockPrefab in _blockPrefabs)
            {
                var block = transform.Add(blockPrefab);
                block.transform.localPosition = Vector3.zero;
                Pool(block);
            }
        }
    }

    public void Pool(Foot.Block block)
    {
        if (!_blocks.Contains(block))
        {
            _blocks.Add(block);
        }
        block.transform.SetParent(transform);
        block.transform.localPosition = Vector3.zero;
    }

    public Foot.Block GetNext(Foot.BlockType blockType)
    {
        var blockIndex = -1;

        for (var i = 0; i < _blocks.Count; i++)
        {
            var block = _blocks[i];
            // The loop does not break, so the last matching block in the list is the one taken.
            if (block.Type == blockType){
                blockIndex = i;
            }
        }

        if (blockIndex == -1) {
            var newBlock = PushBlock(blockType);
            if (newBlock) {
                // PushBlock has just pooled a block of this type, so the recursive call finds it.
                return GetNext(blockType);
            }
        }
        return PullBlock(blockIndex);
    }

    private Foot.Block PushBlock(Foot.BlockType blockType)
    {
        for (var i = 0; i < _blockPrefabs.Length; i++)
        {
            var block = _blockPrefabs[i];
            if (block.Type == blockType) {
                var newBlock = transform.Add(block);
                Pool(newBlock);
                // Only blocks created here are reset; pooled blocks are handed out as they were
                // returned.
                newBlock.ResetBlock();
                return newBlock;
            }
        }
        return null;
    }

    private Foot.Block PullBlock(int blockIndex)
    {
        var block = _blocks[blockIndex];
        _blocks.RemoveAt(blockIndex);
        return block;
    }
}
