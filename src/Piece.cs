/*
 * Exposes a pooled piece's Inspector-set id and type as read-only properties.
 */
using UnityEngine;
using Entitas;

public class Piece : PooledObject
{
    public int PieceId { get { return pieceId; }}
    public PieceType PieceType { get { return pieceType; }}

    [SerializeField] private int 		pieceId;
    [SerializeField] private PieceType 	pieceType;
}
