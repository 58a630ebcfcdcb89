// Stand-in for UnityEngine.Matrix4x4: a 4x4 transform matrix kept as its four columns (Transform.localToWorldMatrix, Gizmos.matrix).
namespace UnityEngine
{
    public struct Matrix4x4
    {
        readonly Vector4 c0, c1, c2, c3;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3) { c0 = column0; c1 = column1; c2 = column2; c3 = column3; }

        public static Matrix4x4 identity => new(new Vector4(1, 0, 0, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 0, 0, 1));

        public Vector4 GetColumn(int index) => index switch { 0 => c0, 1 => c1, 2 => c2, 3 => c3, _ => throw new System.IndexOutOfRangeException() };
    }
}
