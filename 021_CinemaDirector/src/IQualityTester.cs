using System;
using System.Collections;

namespace BelmeZa
{
    /// <summary>
    /// The scene content the quality test runs with: set up, then started and stopped around the
    /// frame rate measure.
    /// </summary>
    public interface IQualityTester
    {
        IEnumerator GenerateObjects(Action<float> aTimeToProcess);
        void StartTest();
        void StopTest();
    }
}
