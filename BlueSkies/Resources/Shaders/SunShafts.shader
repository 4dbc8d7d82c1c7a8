// Blank placeholder: nothing is drawn in the stand-in engine.
Shader "Hidden/SunShafts" { SubShader { Pass { } } }
