# Stand-in for Cafe au Lait's PC component, which is not part of this source.
Write-Output "Cafe au Lait's PC component started in $PWD"
