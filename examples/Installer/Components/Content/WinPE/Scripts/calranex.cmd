@echo off
rem Runs in Windows PE before the operating system is deployed
echo Calranex WinPE tools
